/*
 * Wraps another IDataSaver and logs each add or delete call by runtime type name and method name,
 * then hands the same arguments to the wrapped saver; it adds no behavior of its own, so it can
 * take the place of any IDataSaver.
 */
using WelveRa.DataModel;
using UnityEngine;

namespace WelveRa.Services.Data
{
    public class DebugDataSaver: IDataSaver
    {
        // members
        private readonly IDataSaver _dataSaver;
        
        // Constructor
        public DebugDataSaver(IDataSaver dataSaver)
        {
            // Every call reaches this saver right after its log line, so the wrapped saver sees
            // the calls in the order they arrive here.
            _dataSaver = dataSaver;
        }
        
        public void AddCategory(ICategory category)
        {
            Debug.Log(GetType().Name + ".AddCategory()");
            _dataSaver.AddCategory(category);
        }

        public void AddCase(ICase @case)
        {
            Debug.Log(GetType().Name + ".AddCase()");
            _dataSaver.AddCase(@case);
        }

        public void AddCaseContent(ICase @case)
        {
            Debug.Log(GetType().Name + ".AddCaseContent()");
            _dataSaver.AddCaseContent(@case);
        }

        public void AddCaseMarker(ICase @case, string caseAssetFolder)
        {
            Debug.Log(GetType().Name + ".AddCaseMarker()");
            _dataSaver.AddCaseMarker(@case, caseAssetFolder);
        }

        public void DeleteCategory(CategoryManifest categoryManifest)
        {
            Debug.Log(GetType().Name + ".DeleteCategory()");
            _dataSaver.DeleteCategory(categoryManifest);
        }

        public void DeleteCase(CaseManifest caseManifest)
        {
            Debug.Log(GetType().Name + ".DeleteCase()");
            _dataSaver.DeleteCase(caseManifest);
        }

        public void DeleteAllCasesInCategory(CategoryManifest categoryManifest)
        {
            Debug.Log(GetType().Name + ".DeleteAllCasesInCategory()");
            _dataSaver.DeleteAllCasesInCategory(categoryManifest);
        }
    }
}
