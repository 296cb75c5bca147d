/// <summary>
/// Record of one map object's number, position, speed and rotation speed.
/// </summary>
public class MapItem  {
    public int id                  { get; private set; }

    public float posX              { get; private set; }

    public float posY              { get; private set; }

    public float speed             { get; private set; }

    public float rotationSpeed     { get; private set; }
}
