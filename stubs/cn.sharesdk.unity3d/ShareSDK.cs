// ShareSDK 分享服务的替身：只有 ShareManager 用到的调用
using System.Collections;
using System.IO;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum PlatformType { QQ, WeChat, WeChatMoments }

    public class ShareContent
    {
        public string title;
        public string text;
        public string url;          //分享链接
        public string imageUrl;
        public string imagePath;    //本地图片
    }

    public class ShareSDK : MonoBehaviour
    {
        /// <summary>
        /// 有文字、本地图片（若有）存在时分享成功
        /// </summary>
        public bool Share(PlatformType[] platforms, ShareContent content)
        {
            bool success = !string.IsNullOrEmpty(content.text) && (string.IsNullOrEmpty(content.imagePath) || File.Exists(content.imagePath));
            Debug.Log("ShareSDK share " + content.title + ": " + (success ? "ok" : "failed"));
            return success;
        }

        public void CancelAuthorize(PlatformType platform)
        {
            Debug.Log("ShareSDK cancel authorize " + platform);
        }

        public Hashtable GetUserInfo(PlatformType platform)
        {
            Hashtable user = new Hashtable();
            // The values are fixed and built from the platform name, and no account is asked for,
            // unlike the real service.
            user["uid"] = "local_" + platform;
            user["token"] = "token_" + platform;
            return user;
        }
    }
}
