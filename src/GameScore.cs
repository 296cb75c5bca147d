/*
 * Static per-level star and score tables keyed by string, plus a global total.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameScore : MonoBehaviour {
	public static Dictionary<string, int> stars = new Dictionary<string, int>();
	public static Dictionary<string, int> scores = new Dictionary<string, int>();
	public static int globalScore = 0;

}
