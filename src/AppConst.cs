/*
 * Holds fixed names shared across the game, here the screenshot file name.
 */
namespace SimpleFramework
{
    public class AppConst
    {
        public const string CaptureFileName = "ScreenShot.png";   //分享用的截图
    }
}
