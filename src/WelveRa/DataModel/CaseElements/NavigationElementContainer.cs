using System;

namespace WelveRa.DataModel.CaseElements
{
    /// <summary>
    /// JSON root of NavigationElements.json, since JsonUtility cannot read a top-level array.
    /// </summary>
    [Serializable]
    public class NavigationElementContainer
    {
        public NavigationElement[] NavigationElements;

        public NavigationElementContainer()
        {
        }

        public NavigationElementContainer(NavigationElement[] navigationElements)
        {
            NavigationElements = navigationElements;
        }
    }
}
