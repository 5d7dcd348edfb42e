// Android 本地通知插件（LocalNotification）的替身：到时在控制台显示通知
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class LocalNotification
{
    public enum NotificationExecuteMode { Inexact }

    public static Dictionary<int, long> scheduled = new Dictionary<int, long>();    //id -> 延迟(秒)
    public static Dictionary<int, long> repeating = new Dictionary<int, long>();    //id -> 重复间隔(秒)
    static Dictionary<int, Timer> mTimers = new Dictionary<int, Timer>();

    /// <summary>
    /// interval 是重复间隔(秒)，0 为不重复
    /// </summary>
    public static void SendNotification(int id, long delay, long interval, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon, NotificationExecuteMode executeMode)
    {
        lock (mTimers)
        {
            CancelNotification(id);
            scheduled[id] = delay;
            if (interval > 0)
            {
                repeating[id] = interval;
            }
            mTimers[id] = new Timer(delegate
            {
                lock (mTimers)
                {
                    if (!scheduled.ContainsKey(id)) return;
                    if (interval == 0)
                    {
                        scheduled.Remove(id);
                        mTimers.Remove(id);
                    }
                }
                // Only prints to the console; color, sound, vibration, lights and icon are ignored
                // here.
                System.Console.WriteLine("通知 " + title + ": " + message);
            }, null, delay * 1000, interval > 0 ? interval * 1000 : Timeout.Infinite);
        }
    }

    public static void CancelNotification(int id)
    {
        lock (mTimers)
        {
            Timer timer;
            if (mTimers.TryGetValue(id, out timer))
            {
                timer.Dispose();
                mTimers.Remove(id);
            }
            scheduled.Remove(id);
            repeating.Remove(id);
        }
    }
}
