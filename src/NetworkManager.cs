/*
 * Unload calls the Lua function Network.Unload, with no arguments, through the LuaScriptMgr
 * registered in the Facade.
 */
using LuaInterface;
using UnityEngine;

namespace SimpleFramework.Manager
{
    public class NetworkManager : MonoBehaviour
    {
        /// <summary>
        /// 通知Lua的Network模块卸载
        /// </summary>
        public void Unload()
        {
            Singleton<Facade>.Instance.GetManager<LuaScriptMgr>("LuaScriptMgr").CallLuaFunction("Network.Unload");
        }
    }
}
