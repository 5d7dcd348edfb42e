// Unity 播放器的部分：创建首个场景里的 Main 对象，运行播放器循环
using UnityEngine;

public class Program
{
    public static void Main(string[] args)
    {
        // Constructing the GameObject adds it to the list that GameObject.Find searches.
        new GameObject("Main").AddComponent<SimpleFramework.Main>();
        PlayerLoop.Run();
    }
}
