/*
 * Loads and saves GameData as XML in LocalData.xml under persistentDataPath. Loading starts from a
 * fresh GameData, so a missing file leaves the defaults. Save creates the folder first and then
 * overwrites the whole file.
 */
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace SimpleFramework.Xml
{
    /// <summary>
    /// 本地存档，保存为persistentDataPath下的XML文件
    /// </summary>
    public class LocalDataManager
    {
        public GameData gameData = new GameData();
        XmlSerializer mSerializer = new XmlSerializer(typeof(GameData));

        string FileName
        {
            get { return Application.persistentDataPath + "/LocalData.xml"; }
        }

        public void InitLocalDataManagerAndLoad()
        {
            gameData = new GameData();
            if (File.Exists(FileName))
            {
                using (FileStream stream = File.OpenRead(FileName))
                {
                    // A malformed file makes Deserialize throw, which leaves gameData at the fresh
                    // defaults set above.
                    gameData = (GameData)mSerializer.Deserialize(stream);
                }
            }
        }

        public void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            using (FileStream stream = File.Create(FileName))
            {
                mSerializer.Serialize(stream, gameData);
            }
        }
    }
}
