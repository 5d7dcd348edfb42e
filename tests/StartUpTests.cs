using SimpleFramework;
using SimpleFramework.Manager;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartUpTests : GameTest
    {
        [Fact]
        public void FirstRunExtractsThenDownloadsChangedAndNewFilesAfterConfirm()
        {
            string server = Server();
            File.AppendAllText(server + "Android/lua/View/MainPanel.lua", "-- changed\n");
            File.WriteAllText(server + "Android/lua/View/NewPanel.lua", "NewPanel = {}\n");
            // Two of the four entries differ from the extracted copies: MainPanel was changed and
            // NewPanel is new. The "../" entry points outside the data folder.
            File.WriteAllLines(server + "Android/files.txt", new string[]
            {
                ListLine(server, "lua/Logic/GameManager.lua"), ListLine(server, "lua/Logic/Network.lua"),
                ListLine(server, "lua/View/MainPanel.lua"), ListLine(server, "lua/View/NewPanel.lua"),
                "../outside.lua|0|1",
            });
            StartGame(server);
            // Only the two changed files are expected to be counted; the entry outside the data
            // folder is not. The tiny sizes show as 0.000MB.
            RunUntil(delegate { return Logged("有2个文件需要更新，共0.000MB"); });
            // SharePanel is not in the list, so its presence comes from first-run extraction
            // before any download.
            Assert.True(File.Exists(Util.DataPath + "lua/View/SharePanel.lua"));
            // An empty line, read as Return, confirms the download.
            Input.Enter("");
            RunUntil(delegate { return Logged("hasAccount = False   platformType = 13"); });
            Assert.Equal(File.ReadAllText(server + "Android/lua/View/MainPanel.lua"), File.ReadAllText(Util.DataPath + "lua/View/MainPanel.lua"));
            Assert.True(File.Exists(Util.DataPath + "lua/View/NewPanel.lua"));
            Assert.False(File.Exists(Util.DataPath + "../outside.lua"));
        }

        [Fact]
        public void NothingToDownloadGoesOnWithoutAsking()
        {
            StartToLogin();
            Assert.False(Logged("需要更新"));
        }

        [Fact]
        public void ListThatFailsToDownloadStopsTheUpdate()
        {
            // This folder does not exist, so fetching the list fails.
            StartGame(mFolder + "/missing/");
            RunUntil(delegate { return Logged("更新失败!>"); });
            // Extra frames show that nothing continues after the failure.
            for (int i = 0; i < 10; i++)
            {
                PlayerLoop.Frame();
            }
            Assert.False(Logged("更新完成"));
        }

        [Fact]
        public void InitGuiMakesTheGuiRootOnce()
        {
            StartToLogin();
            GameManager.Instance.InitGui();
            GameObject gui = GameObject.Find("GUI");
            GameManager.Instance.InitGui();
            Assert.Same(gui, GameObject.Find("GUI"));
            Object.Destroy(gui);
            // No frame runs between Destroy and Find, so the object must be gone from the scene at
            // once.
            Assert.Null(GameObject.Find("GUI"));
        }
    }
}
