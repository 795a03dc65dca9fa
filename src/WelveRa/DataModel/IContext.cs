namespace WelveRa.DataModel
{
    /// <summary>
    /// Defines the context geometry of a case model, identified by the transform ID of its child.
    /// </summary>
    public interface IContext : ITransformID
    {
    }
}
