// Unity 的 Java 桥（AndroidJavaObject、AndroidJavaClass）和游戏的 Android Activity 的替身
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void SendMessageFunc(string objectName, string methodName, string message);

        static SendMessageFunc mSendMessage = PlayerLoop.Post;

        public void Call(string methodName, params object[] args)
        {
            Call<object>(methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            // Invokes a C# method of this class by reflection, whereas Unity calls the Java method
            // through JNI.
            return (T)GetType().GetMethod(methodName).Invoke(this, args);
        }

        /// <summary>
        /// 给原生代码的句柄：一个按名字给 GameObject 发消息的函数，像 UnitySendMessage
        /// </summary>
        public IntPtr GetRawObject()
        {
            return Marshal.GetFunctionPointerForDelegate(mSendMessage);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }

        public T GetStatic<T>(string fieldName)
        {
            // Returns the shared activity on Android and default otherwise, whereas Unity reads
            // the named Java static field.
            return Application.platform == RuntimePlatform.Android ? (T)(object)UnityPlayerActivity.current : default(T);
        }
    }

    /// <summary>
    /// 游戏的 Activity：结束对话框确认即退出，版本号和第三方登录信息由这里保存
    /// </summary>
    public class UnityPlayerActivity : AndroidJavaObject
    {
        public static UnityPlayerActivity current = new UnityPlayerActivity();
        public string versionName = "1.0.0";
        public int versionCode = 1;
        public Dictionary<int, string> loginInfo = new Dictionary<int, string>();

        public void showEndGameDialog()
        {
            Debug.Log("确认退出游戏");
            Application.Quit();
        }

        public string getManifestVersionName()
        {
            return versionName;
        }

        public int getManifestVersionCode()
        {
            return versionCode;
        }

        public string refresh3rdPlatformLoginInfo(int platformID)
        {
            string info;
            return loginInfo.TryGetValue(platformID, out info) ? info : string.Empty;
        }
    }
}
