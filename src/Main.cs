/*
 * Start registers the StartUp command and sends it this component, and the command copies
 * ResourceUrl to GameManager.
 */
using UnityEngine;

namespace SimpleFramework
{
    /// <summary>
    /// 首个场景里的启动脚本
    /// </summary>
    public class Main : MonoBehaviour
    {
        public string ResourceUrl = "http://127.0.0.1:8000/";   //资源服务器

        void Start()
        {
            Singleton<Facade>.Instance.RegisterCommand("StartUp", StartUpCommand.Execute);
            Singleton<Facade>.Instance.SendMessageCommand("StartUp", this);
        }
    }
}
