/*
 * Keeps two registries keyed by name, reached through Singleton<Facade>.Instance: one of commands
 * that take a single object argument, and one of manager objects. Registering under a name already
 * in use replaces the old entry. Sending to an unknown command name does nothing. Asking for an
 * unknown manager gives null. Removing a manager that is a Unity component also destroys that
 * component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SimpleFramework
{
    /// <summary>
    /// 按名字注册的命令和管理器
    /// </summary>
    public class Facade
    {
        Dictionary<string, Action<object>> mCommands = new Dictionary<string, Action<object>>();
        Dictionary<string, object> mManagers = new Dictionary<string, object>();

        public void RegisterCommand(string name, Action<object> command)
        {
            mCommands[name] = command;
        }

        public void RemoveCommand(string name)
        {
            mCommands.Remove(name);
        }

        public void SendMessageCommand(string name, object body)
        {
            Action<object> command;
            if (mCommands.TryGetValue(name, out command))
            {
                command(body);
            }
        }

        public void AddManager(string name, object manager)
        {
            mManagers[name] = manager;
        }

        public T GetManager<T>(string name) where T : class
        {
            object manager;
            mManagers.TryGetValue(name, out manager);
            // Gives null both when the name is missing and when the stored object is not a T.
            return manager as T;
        }

        /// <summary>
        /// 移除管理器，组件同时销毁
        /// </summary>
        public void RemoveManager(string name)
        {
            object manager;
            if (mManagers.TryGetValue(name, out manager))
            {
                mManagers.Remove(name);
                if (manager is Component)
                {
                    UnityEngine.Object.Destroy((Component)manager);
                }
            }
        }
    }
}
