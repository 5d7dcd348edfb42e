/*
 * Builds the game's folder paths from Application and loads prefabs from Resources/Prefab.
 * DataPath and AppContentPath end with a slash, so a file name can be appended directly.
 */
using UnityEngine;

namespace SimpleFramework
{
    public class Util
    {
        /// <summary>
        /// 数据目录，首次运行解包时会被清空
        /// </summary>
        public static string DataPath
        {
            get { return Application.persistentDataPath + "/res/"; }
        }

        public static string AppContentPath()
        {
            return Application.streamingAssetsPath + "/";
        }

        public static GameObject LoadPrefab(string name)
        {
            return Resources.Load("Prefab/" + name) as GameObject;
        }
    }
}
