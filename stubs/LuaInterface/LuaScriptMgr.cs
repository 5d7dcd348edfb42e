// Lua 绑定（LuaScriptMgr）的替身，交给 NLua 的 Lua 5.4 执行
using NLua;
using SimpleFramework;
using System.Text;
using UnityEngine;

namespace LuaInterface
{
    public class LuaScriptMgr
    {
        public Lua lua;

        public void Start()
        {
            lua = new Lua();
            lua.State.Encoding = Encoding.UTF8;
            lua.RegisterFunction("print", typeof(LuaScriptMgr).GetMethod("Print"));
        }

        public static void Print(params object[] args)
        {
            Debug.Log(string.Join("\t", args));
        }

        public void DoFile(string fileName)
        {
            lua.DoFile(Util.DataPath + "lua/" + fileName + ".lua");
        }

        /// <summary>
        /// 调用全局函数或"模块.函数"，返回结果；没有时返回null
        /// </summary>
        public object[] CallLuaFunction(string name, params object[] args)
        {
            if (lua == null)
            {
                return null;
            }
            string[] names = name.Split('.');
            object func = lua[names[0]];
            if (names.Length > 1)
            {
                LuaTable module = func as LuaTable;     //先取模块表，模块不存在时不能按路径取
                func = module == null ? null : module[names[1]];
            }
            LuaFunction luaFunc = func as LuaFunction;
            return luaFunc == null ? null : luaFunc.Call(args);
        }

        public void Update()
        {
            CallLuaFunction("Update");
        }

        public void LateUpate()
        {
            CallLuaFunction("LateUpdate");
        }

        public void FixedUpdate()
        {
            CallLuaFunction("FixedUpdate");
        }

        public void Destroy()
        {
            lua.Dispose();
            lua = null;
        }
    }
}
