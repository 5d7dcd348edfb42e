// Unity 引擎的替身：Resources 读 Assets/Resources/，WWW 在后台读 http://、file:// 和本地路径
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>
        /// .prefab 是文本文件，每行一个组件类型；音频文件得到 AudioClip
        /// </summary>
        public static Object Load(string path)
        {
            string file = Application.dataPath + "/Resources/" + path;
            string[] found = Directory.GetFiles(Path.GetDirectoryName(file), Path.GetFileName(file) + ".*");
            if (found.Length == 0)
            {
                return null;
            }
            // Any match that does not end in .prefab gives an empty AudioClip named after the
            // path, whatever the file holds; Unity loads the asset's real type.
            if (!found[0].EndsWith(".prefab"))
            {
                AudioClip clip = new AudioClip();
                clip.name = Path.GetFileName(path);
                return clip;
            }
            GameObject prefab = new GameObject(Path.GetFileName(path));
            GameObject.mAll.Remove(prefab);     //预制体不在场景里
            foreach (string line in File.ReadAllLines(found[0]))
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type type = assembly.GetType(line.Trim());
                    if (type != null)
                    {
                        prefab.mPrefabTypes.Add(type);
                        break;
                    }
                }
            }
            return prefab;
        }
    }

    public class WWW
    {
        static HttpClient mClient = new HttpClient();

        public volatile bool isDone = false;
        public byte[] bytes;
        public string error;

        public string text
        {
            get { return bytes == null ? null : Encoding.UTF8.GetString(bytes); }
        }

        public WWW(string url)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    if (url.StartsWith("http://") || url.StartsWith("https://"))
                    {
                        bytes = mClient.GetByteArrayAsync(url).Result;
                    }
                    else
                    {
                        bytes = File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url);
                    }
                }
                catch (Exception e)
                {
                    error = e.GetBaseException().Message;
                }
                isDone = true;
            });
        }
    }
}
