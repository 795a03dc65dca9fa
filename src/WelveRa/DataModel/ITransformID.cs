namespace WelveRa.DataModel
{
    /// <summary>
    /// Defines an interface for objects that has a transform ID.
    /// </summary>
    public interface ITransformID
    {
        /// <summary>
        /// Gets the transform ID.
        /// </summary>
        /// <returns>The transform ID.</returns>
        string GetTransformID();
    }
}
