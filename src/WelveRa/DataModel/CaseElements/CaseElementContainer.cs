namespace WelveRa.DataModel.CaseElements
{
    /// <summary>
    /// The three element lists of a case; a list stays null when the case lacks that capability or
    /// its file is missing.
    /// </summary>
    public class CaseElementContainer
    {
        public InfoElement[] InfoElements { get; set; }
        public NavigationElement[] NavigationElements { get; set; }
        public EquirectangularElement[] EquirectangularElements { get; set; }
    }
}
