/*
 * Base for components whose per-frame work is done in Lua: each Update calls the Lua function
 * named after the GameObject, so an object named Foo calls Foo.Update. The manager properties look
 * their instance up in the Facade on every read, so each gives null until StartUpCommand has
 * registered it. The static initialize flag gates every call, and while it is false CallMethod
 * returns null.
 */
using LuaInterface;
using SimpleFramework.Manager;
using UnityEngine;

namespace SimpleFramework
{
    /// <summary>
    /// 带Lua模块的脚本：按名字取管理器，调用与GameObject同名的Lua模块的函数
    /// </summary>
    public class LuaBehaviour : MonoBehaviour
    {
        public static bool initialize = false;

        protected Facade facade
        {
            get { return Singleton<Facade>.Instance; }
        }

        protected LuaScriptMgr LuaManager
        {
            get { return facade.GetManager<LuaScriptMgr>("LuaScriptMgr"); }
        }

        protected ResourceManager ResManager
        {
            get { return facade.GetManager<ResourceManager>("ResourceManager"); }
        }

        protected ThreadManager ThreadManager
        {
            get { return facade.GetManager<ThreadManager>("ThreadManager"); }
        }

        protected MusicManager MusicManager
        {
            get { return facade.GetManager<MusicManager>("MusicManager"); }
        }

        protected NetworkManager NetManager
        {
            get { return facade.GetManager<NetworkManager>("NetworkManager"); }
        }

        protected void Update()
        {
            CallMethod("Update");
        }

        /// <summary>
        /// 调用Lua函数 <GameObject名>.<func>，Lua未启动或没有该函数时返回null
        /// </summary>
        protected object[] CallMethod(string func, params object[] args)
        {
            if (!initialize || LuaManager == null)
            {
                return null;
            }
            return LuaManager.CallLuaFunction(gameObject.name + "." + func, args);
        }
    }
}
