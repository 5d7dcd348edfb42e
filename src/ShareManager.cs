/*
 * Wraps the ShareSDK component on the same GameObject, for sharing content and reading third-party
 * accounts. The Create methods build ShareContent in layers: the local-image variants leave
 * imageUrl empty, and the game variants add a link. DoShare reports Success or Fail to the handler
 * before it returns, and without a platform list it offers every PlatformType value. GetUserInfo
 * passes the platform's uid and token to GameManager to enter the game.
 */
using cn.sharesdk.unity3d;
using SimpleFramework.Manager;
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 分享和第三方账号绑定，ShareSDKHandler预制体上的组件
/// </summary>
public class ShareManager : MonoBehaviour
{
    public static ShareManager Instance;

    ShareSDK mShareSDK;

    void Awake()
    {
        Instance = this;
        mShareSDK = GetComponent<ShareSDK>();
    }

    void OnDestroy()
    {
        Instance = null;
    }

    //游戏自定义的平台号即PlatformType的值
    public static PlatformType GetPlatformTypeFromSelfDefine(int platformType)
    {
        return (PlatformType)platformType;
    }

    public ShareContent CreateShareContent(string text, string title, string imageUrl)
    {
        ShareContent content = new ShareContent();
        content.text = text;
        content.title = title;
        content.imageUrl = imageUrl;
        return content;
    }

    public ShareContent CreateShareContentWithLocalImage(string text, string title, string imagePath)
    {
        ShareContent content = CreateShareContent(text, title, string.Empty);
        content.imagePath = imagePath;
        return content;
    }

    /// <summary>
    /// Here title comes before text, the reverse of the order CreateShareContent takes.
    /// </summary>
    public ShareContent CreateShareGameContent(string title, string text, string imageUrl, string shareUrl)
    {
        ShareContent content = CreateShareContent(text, title, imageUrl);
        content.url = shareUrl;
        return content;
    }

    public ShareContent CreateShareGameContentWithLocalImage(string title, string text, string imagePath, string shareUrl)
    {
        ShareContent content = CreateShareContentWithLocalImage(text, title, imagePath);
        content.url = shareUrl;
        return content;
    }

    public void DoShare(Action<ShareSdkResult> handler, ShareContent content)
    {
        DoShare((PlatformType[])Enum.GetValues(typeof(PlatformType)), handler, content);
    }

    public void DoShare(PlatformType[] platforms, Action<ShareSdkResult> handler, ShareContent content)
    {
        handler(mShareSDK.Share(platforms, content) ? ShareSdkResult.Success : ShareSdkResult.Fail);
    }

    public void CancelAuthorize(PlatformType platform)
    {
        mShareSDK.CancelAuthorize(platform);
    }

    /// <summary>
    /// 取平台用户，以游戏自定义的平台号进入游戏
    /// </summary>
    public void GetUserInfo(PlatformType platform)
    {
        Hashtable user = mShareSDK.GetUserInfo(platform);
        // A missing uid or token key passes null, because the Hashtable indexer gives null for an
        // absent key.
        GameManager.Instance.LuaEnterGame((int)platform, (string)user["uid"], (string)user["token"], string.Empty);
    }
}
