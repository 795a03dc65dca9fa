// Stand-in for UnityEngine.AndroidJavaObject (Unity engine): only android.os.Build.MODEL, from Host.DeviceModel.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly string _className;

        public AndroidJavaObject(string className, params object[] args)
        {
            if (Host.DeviceModel == null)
            {
                throw new Exception("JNI: Unable to find class " + className + " (not running on Android)");
            }
            _className = className;
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (_className == "android.os.Build" && fieldName == "MODEL")
            {
                return (FieldType)(object)Host.DeviceModel;
            }
            return default(FieldType);
        }

        public void Dispose()
        {
        }
    }
}
