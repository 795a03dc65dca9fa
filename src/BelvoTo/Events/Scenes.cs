namespace BelvoTo.Events
{
    /// <summary>
    /// Build indexes of the scenes.
    /// </summary>
    public enum Scenes
    {
        Loader = 0,
        Main = 1
    }
}
