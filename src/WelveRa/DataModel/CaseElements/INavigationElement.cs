namespace WelveRa.DataModel.CaseElements
{
    /// <summary>
    /// Defines a case element marking a first-person viewpoint in the case environment.
    /// </summary>
    public interface INavigationElement : ICaseElement
    {
    }
}
