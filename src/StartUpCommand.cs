/*
 * Builds the startup objects. It creates the GameStartUI object, then a GameManager object that
 * carries every manager component, each registered in the Facade by name. LuaScriptMgr is
 * registered as a plain object.
 */
using LuaInterface;
using SimpleFramework.Manager;
using UnityEngine;

namespace SimpleFramework
{
    public class StartUpCommand
    {
        /// <summary>
        /// 创建GameManager和各管理器、启动界面，开始资源更新
        /// </summary>
        public static void Execute(object body)
        {
            Facade facade = Singleton<Facade>.Instance;
            new GameObject("GameStartUI").AddComponent<GameStartUI>();
            GameObject go = new GameObject("GameManager");
            facade.AddManager("LuaScriptMgr", new LuaScriptMgr());
            facade.AddManager("ResourceManager", go.AddComponent<ResourceManager>());
            facade.AddManager("ThreadManager", go.AddComponent<ThreadManager>());
            facade.AddManager("MusicManager", go.AddComponent<MusicManager>());
            facade.AddManager("NetworkManager", go.AddComponent<NetworkManager>());
            GameManager gameManager = go.AddComponent<GameManager>();
            facade.AddManager("GameManager", gameManager);
            // body must be the Main component, as Main.Start sends it; any other object makes this
            // cast throw.
            gameManager.ResourceUrl = ((Main)body).ResourceUrl;
            gameManager.Init();
        }
    }
}
