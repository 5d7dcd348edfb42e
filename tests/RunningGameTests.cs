/*
 * Checks the running game through Lua: frame callbacks reach Lua, messages posted from other
 * threads or sent directly arrive, saved data survives a quit and restart, and teardown runs in
 * order and leaves no managers behind.
 */
using SimpleFramework;
using SimpleFramework.Manager;
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RunningGameTests : GameTest
    {
        [Fact]
        public void FrameFunctionsReachLua()
        {
            StartToLogin();
            // One more frame ensures that Update, LateUpdate and FixedUpdate have each run at
            // least once since login.
            PlayerLoop.Frame();
            foreach (string func in new string[] { "GameManager", "Update", "LateUpdate", "FixedUpdate" })
            {
                // The counters are read from the Lua table "frames" and converted, because Lua
                // hands back a boxed number.
                Assert.True(Convert.ToInt64(LuaValue("frames", func)) > 0, func);
            }
        }

        [Fact]
        public void SaveDataIsKeptAcrossRestart()
        {
            StartToLogin();
            GameManager.Instance.LuaEnterGame(13, "player1", "token", string.Empty);
            Application.Quit();
            // Run destroys all objects but keeps the files under persistentDataPath, and the
            // server folder made by StartToLogin is reused.
            PlayerLoop.Run();
            StartGame(mFolder + "/server/");
            RunUntil(delegate { return Logged("hasAccount = True   platformType = 13"); });
            Assert.Equal("player1", GameManager.Instance.GetLuaSaveData());
        }

        [Fact]
        public void QuitTearsDownLuaAndManagers()
        {
            StartToLogin();
            Application.Quit();
            PlayerLoop.Run();
            int onDestroy = mLogs.FindIndex(delegate(string log) { return log.EndsWith("GameManager.OnDestroy"); });
            int unload = mLogs.FindIndex(delegate(string log) { return log.EndsWith("Network.Unload"); });
            int destroyed = mLogs.FindIndex(delegate(string log) { return log.EndsWith("~GameManager was destroyed"); });
            // FindIndex gives −1 when a line is missing. Because unload > onDestroy ≥ 0 and
            // destroyed > unload, all three lines must exist in this order.
            Assert.True(onDestroy >= 0 && onDestroy < unload && unload < destroyed);
            Assert.False(Logged("Error"));
            Assert.Null(Singleton<Facade>.Instance.GetManager<ThreadManager>("ThreadManager"));
            Assert.Null(GameManager.Instance);
        }

        [Fact]
        public void PlatformMessagesReachLua()
        {
            StartToLogin();
            PlayerLoop.Post("GameManager", "IAPSuccess", "receipt-1");
            PlayerLoop.Post("GameManager", "IAPFailed", string.Empty);
            // Unlike the two posts, this call is delivered at once. The posts wait for the Frame
            // below.
            GameObject.Find("GameManager").SendMessage("OnApplicationPause", true);
            PlayerLoop.Frame();
            Assert.True(Logged("IAPSuccess: receipt-1"));
            Assert.True(Logged("IAPFailed"));
            Assert.True(Logged("OnApplicationPause: true"));
        }

        [Fact]
        public void LogLinesReachLuaOnlyWhileLogReceiveIsOn()
        {
            StartToLogin();
            Debug.Log("before");
            Assert.Null(LuaValue("GameManager", "lastLog"));
            GameManager.Instance.SetLogReceive(true);
            // Switching it on twice and then off once must still stop forwarding, as the last
            // assert shows.
            GameManager.Instance.SetLogReceive(true);
            Debug.Log("while on");
            Assert.Equal("while on", LuaValue("GameManager", "lastLog"));
            GameManager.Instance.SetLogReceive(false);
            Debug.Log("after");
            Assert.Equal("while on", LuaValue("GameManager", "lastLog"));
        }
    }
}
