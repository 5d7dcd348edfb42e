/*
 * Awake makes the component the static instance and the handler of the UpdateMessage command, and
 * OnDestroy undoes both. Confirm stores one pending action, and Update runs it once on the frame
 * Return goes down. RequireUpdateResource with a count of zero permits the update at once.
 * Otherwise IsUpdatePermitted stays false until the player confirms the prompt.
 */
using SimpleFramework;
using SimpleFramework.Manager;
using System;
using UnityEngine;

/// <summary>
/// 启动界面：显示更新步骤，需要时等玩家按回车确认（这里以控制台为显示）
/// </summary>
public class GameStartUI : MonoBehaviour
{
    public static GameStartUI Instance;

    bool mUpdatePermitted = false;
    Action mOnConfirm;      //玩家确认后执行

    void Awake()
    {
        Instance = this;
        Singleton<Facade>.Instance.RegisterCommand("UpdateMessage", ShowMessage);
    }

    void OnDestroy()
    {
        Instance = null;
        Singleton<Facade>.Instance.RemoveCommand("UpdateMessage");
    }

    void Update()
    {
        if (mOnConfirm != null && Input.GetKeyDown(KeyCode.Return))
        {
            // The action is cleared before it runs, so a callback that calls Confirm again keeps
            // its new action.
            Action onConfirm = mOnConfirm;
            mOnConfirm = null;
            onConfirm();
        }
    }

    void ShowMessage(object message)
    {
        Debug.Log(message);
    }

    void Confirm(string message, Action onConfirm)
    {
        Debug.Log(message + "，按回车键确认");
        // A newer prompt replaces any action not yet confirmed.
        mOnConfirm = onConfirm;
    }

    public void SetInfo(string step, string file = "")
    {
        Debug.Log("[" + step + "] " + file);
    }

    public void RequireUpdateResource(int count, double size)
    {
        if (count == 0)
        {
            mUpdatePermitted = true;
            return;
        }
        // {1:F3} prints the size with three decimals, so 2.5 shows as 2.500.
        Confirm(string.Format("有{0}个文件需要更新，共{1:F3}MB", count, size), delegate { mUpdatePermitted = true; });
    }

    public bool IsUpdatePermitted()
    {
        return mUpdatePermitted;
    }

    public void OnUpdateResource(int count, double size)
    {
        Debug.Log(string.Format("正在更新第{0}个文件，已下载{1:F3}MB", count, size));
    }

    public void OnProgressUpdateResource(double progress)
    {
        Debug.Log(string.Format("下载进度 {0:P0}", progress));
    }

    public void GameStartReady()
    {
        GameManager.Instance.LuaGameStart();
    }

    /// <summary>
    /// 登录：有账号直接登录，没有则等玩家确认
    /// </summary>
    public void OnLuaDataCheck(bool hasAccount, int platformType)
    {
        if (hasAccount)
        {
            GameManager.Instance.YijieLogin();
            return;
        }
        Confirm("请登录", delegate { GameManager.Instance.YijieLogin(); });
    }

    public void DestroySelf()
    {
        Destroy(gameObject);
    }
}
