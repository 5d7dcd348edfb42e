using NLua;
using SimpleFramework;
using SimpleFramework.Manager;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// 每个测试一个新的存档目录和 file:// 资源服务器，游戏从 Main 启动
    /// </summary>
    public class GameTest : IDisposable
    {
        protected List<string> mLogs = new List<string>();
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets a fresh temp folder and
        /// save directory.
        /// </summary>
        protected string mFolder = Directory.CreateTempSubdirectory().FullName;

        public GameTest()
        {
            Application.persistentDataPath = mFolder + "/persistent";
            Application.logMessageReceived += OnLog;
        }

        public void Dispose()
        {
            // With the quit flag already set, Run executes no frame: it only destroys every
            // GameObject and clears the flag for the next test.
            Application.Quit();
            PlayerLoop.Run();
            Application.logMessageReceived -= OnLog;
        }

        void OnLog(string log, string stack, LogType type)
        {
            // Log lines may arrive from background threads, such as the WWW worker threads.
            lock (mLogs)
            {
                // The log type is prefixed, so Logged("Error") also matches error-level lines.
                mLogs.Add(type + " " + log);
            }
        }

        protected bool Logged(string text)
        {
            lock (mLogs)
            {
                return mLogs.Exists(delegate(string log) { return log.Contains(text); });
            }
        }

        protected void RunUntil(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            // The condition is checked before each frame, so no frame runs if it already holds.
            // Frames stop after 30 seconds of wall-clock time.
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                PlayerLoop.Frame();
            }
        }

        /// <summary>
        /// StreamingAssets 的一份拷贝作为 Android/
        /// </summary>
        protected string Server()
        {
            string server = mFolder + "/server/";
            foreach (string file in Directory.GetFiles(Application.streamingAssetsPath, "*", SearchOption.AllDirectories))
            {
                string target = server + "Android/" + Path.GetRelativePath(Application.streamingAssetsPath, file);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                // This mirrors StreamingAssets under server/Android/, keeping relative paths.
                File.Copy(file, target);
            }
            return server;
        }

        protected void StartGame(string server)
        {
            new GameObject("Main").AddComponent<Main>().ResourceUrl = new Uri(server).AbsoluteUri;
        }

        /// <summary>
        /// 启动到 Lua 的 OnInitOK 交回登录步骤
        /// </summary>
        protected void StartToLogin()
        {
            StartGame(Server());
            RunUntil(delegate { return Logged("platformType = 13"); });
        }

        protected object LuaValue(string table, string key)
        {
            Lua lua = Singleton<Facade>.Instance.GetManager<LuaInterface.LuaScriptMgr>("LuaScriptMgr").lua;
            return ((LuaTable)lua[table])[key];
        }

        protected static string ListLine(string server, string path)
        {
            byte[] bytes = File.ReadAllBytes(server + "Android/" + path);
            // This matches the files.txt line format path|md5|size, with the hash as 32 lowercase
            // hex digits and the size in bytes.
            return path + "|" + Convert.ToHexString(MD5.HashData(bytes)).ToLower() + "|" + bytes.Length;
        }
    }
}
