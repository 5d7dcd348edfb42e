// Unity 播放器循环的替身：每桢 Start、Update、协程、LateUpdate、FixedUpdate，直到 Application.Quit()
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// FixedUpdate runs here exactly once per frame, after LateUpdate; Unity runs it on a fixed
    /// timestep, zero or more times per frame and before Update.
    /// </summary>
    public static class PlayerLoop
    {
        internal static int frameCount = 0;
        static Queue<string[]> mMessages = new Queue<string[]>();
        static bool mReadingConsole = false;

        /// <summary>
        /// 运行到 Application.Quit()，然后销毁所有对象
        /// </summary>
        public static void Run()
        {
            if (!mReadingConsole)
            {
                mReadingConsole = true;
                Thread reader = new Thread(ReadConsole);
                reader.IsBackground = true;
                reader.Start();
            }
            while (!Application.mQuit)
            {
                Frame();
            }
            foreach (GameObject go in GameObject.mAll.ToArray())
            {
                Object.Destroy(go);
            }
            Application.mQuit = false;
        }

        public static void Frame()
        {
            DateTime start = DateTime.Now;
            frameCount++;
            Input.NextFrame();
            string[] message;
            while ((message = NextMessage()) != null)
            {
                GameObject go = GameObject.Find(message[0]);
                if (go != null)
                {
                    go.SendMessage(message[1], message[2]);
                }
            }
            Each(delegate(MonoBehaviour b)
            {
                if (!b.mStarted)
                {
                    b.mStarted = true;
                    b.Invoke("Start");
                }
            });
            Each(delegate(MonoBehaviour b) { b.Invoke("Update"); });
            Each(delegate(MonoBehaviour b)
            {
                foreach (Coroutine c in b.mCoroutines.ToArray())
                {
                    if (!c.Step())
                    {
                        b.mCoroutines.Remove(c);
                    }
                }
            });
            Each(delegate(MonoBehaviour b) { b.Invoke("LateUpdate"); });
            Each(delegate(MonoBehaviour b) { b.Invoke("FixedUpdate"); });
            if (Application.targetFrameRate > 0)
            {
                int wait = 1000 / Application.targetFrameRate - (int)(DateTime.Now - start).TotalMilliseconds;
                if (wait > 0) Thread.Sleep(wait);
            }
        }

        /// <summary>
        /// 其他线程按名字给 GameObject 发消息（如原生代码的 UnitySendMessage），在循环里送达
        /// </summary>
        public static void Post(string objectName, string methodName, string message)
        {
            lock (mMessages)
            {
                mMessages.Enqueue(new string[] { objectName, methodName, message });
            }
        }

        static string[] NextMessage()
        {
            lock (mMessages)
            {
                return mMessages.Count > 0 ? mMessages.Dequeue() : null;
            }
        }

        static void Each(Action<MonoBehaviour> action)
        {
            List<MonoBehaviour> all = new List<MonoBehaviour>();
            foreach (GameObject go in GameObject.mAll.ToArray())
            {
                foreach (Component c in go.mComponents)
                {
                    if (c is MonoBehaviour) all.Add((MonoBehaviour)c);
                }
            }
            foreach (MonoBehaviour b in all)
            {
                try
                {
                    if (!b.mDestroyed) action(b);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
            }
        }

        static void ReadConsole()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Input.Enter(line);
            }
        }
    }

    public class Coroutine
    {
        IEnumerator mRoutine;
        Func<bool> mReady;

        internal Coroutine(IEnumerator routine)
        {
            mRoutine = routine;
        }

        // 返回false表示协程已结束
        internal bool Step()
        {
            if (mReady != null && !mReady())
            {
                return true;
            }
            if (!mRoutine.MoveNext())
            {
                return false;
            }
            int frame = PlayerLoop.frameCount;
            DateTime until = DateTime.Now;
            WaitForSeconds seconds = mRoutine.Current as WaitForSeconds;
            if (seconds != null)
            {
                // The wait is measured in wall-clock time here, whereas Unity's WaitForSeconds
                // counts scaled game time.
                until = until.AddSeconds(seconds.mSeconds);
            }
            WWW www = mRoutine.Current as WWW;
            mReady = delegate { return www != null ? www.isDone : PlayerLoop.frameCount > frame && DateTime.Now >= until; };
            return true;
        }
    }

    public class WaitForSeconds
    {
        internal float mSeconds;

        public WaitForSeconds(float seconds)
        {
            mSeconds = seconds;
        }
    }

    /// <summary>
    /// Yielding this falls into the plain case of Step, so the coroutine resumes on the next frame;
    /// in Unity it resumes at the end of the current frame.
    /// </summary>
    public class WaitForEndOfFrame
    {
    }

    public static class Input
    {
        static Queue<string> mLines = new Queue<string>();
        static string mLine;

        // 控制台来的一行在下一桢生效
        public static void Enter(string line)
        {
            lock (mLines)
            {
                mLines.Enqueue(line.Trim());
            }
        }

        internal static void NextFrame()
        {
            lock (mLines)
            {
                mLine = mLines.Count > 0 ? mLines.Dequeue() : null;
            }
        }

        /// <summary>
        /// 本桢来的一行是这个键名时为真，空行是回车
        /// </summary>
        public static bool GetKeyDown(KeyCode key)
        {
            if (mLine == null)
            {
                return false;
            }
            // Keys come from console lines instead of a keyboard, and each line counts for exactly
            // one frame.
            return mLine == "" ? key == KeyCode.Return : string.Equals(mLine, key.ToString(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
