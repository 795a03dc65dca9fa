namespace WelveRa.DataModel
{
    /// <summary>
    /// Defines a model of the definition of a case layer.
    /// </summary>
    public interface ILayer : ITransformID
    {
        /// <summary>
        /// Gets the title of the layer.
        /// </summary>
        /// <returns>The title of the layer.</returns>
        string GetTitle();
    }
}
