/*
 * initialize calls its callback at once, on the caller's thread, and loads nothing.
 */
using System;
using UnityEngine;

namespace SimpleFramework.Manager
{
    public class ResourceManager : MonoBehaviour
    {
        /// <summary>
        /// 资源已由更新放进数据目录，就绪后回调
        /// </summary>
        public void initialize(Action func)
        {
            func();
        }
    }
}
