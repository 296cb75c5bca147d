/// <summary>
/// The level being played and the score of its run, kept across scene loads.
/// </summary>
public class Scorer {
	public static string levelName = "1";
	public static int currentScore = 0;
	public static int earnedStars = 0;
	public static int numPickups = 0;
	public static int collectedPickups = 0;

	public static void Reset() {
		currentScore = 0;
		earnedStars = 0;
		collectedPickups = 0;
	}
}
