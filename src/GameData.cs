/*
 * Holds the locally saved state as one string, empty by default.
 */
namespace SimpleFramework.Xml
{
    /// <summary>
    /// 本地存档
    /// </summary>
    public class GameData
    {
        public string luaSaveData = string.Empty;
    }
}
