/*
 * Exercises the sharing entry points against the ShareSDK stub, where a share succeeds only with
 * non-empty text and an existing local image. Local-image shares finish over later frames, after a
 * screenshot is saved. Online-image shares report their result without a frame.
 */
using SimpleFramework.Manager;
using System.IO;
using Xunit;

namespace Game.Tests
{
    public class ShareTests : GameTest
    {
        [Fact]
        public void LocalImageSharesSucceedAfterTheScreenshot()
        {
            StartToLogin();
            GameManager.Instance.ShareContentWithLocalImage("title", "text", true, string.Empty);
            // The screenshot is taken over later frames, so the result is polled.
            RunUntil(delegate { return Logged("OnShareResult: Success"); });
            Assert.True(File.Exists(GameManager.Instance.GetFullCaptureFileName()));
            mLogs.Clear();
            GameManager.Instance.ShareGameToFriend("title", "text", true, string.Empty, "http://127.0.0.1/game");
            RunUntil(delegate { return Logged("OnShareResult: Success"); });
        }

        [Fact]
        public void OnlineImageSharesAndTheirFailure()
        {
            StartToLogin();
            GameManager.Instance.ShareContentWithOnlineImage("title", "text", "http://127.0.0.1/image.png");
            // No frame is run, so the result must be logged synchronously.
            Assert.True(Logged("OnShareResult: Success"));
            mLogs.Clear();
            GameManager.Instance.ShareGameToFriend("title", "text", false, "http://127.0.0.1/image.png", "http://127.0.0.1/game");
            Assert.True(Logged("OnShareResult: Success"));
            GameManager.Instance.ShareContentWithOnlineImage("title", string.Empty, "http://127.0.0.1/image.png");
            // The stub fails any share with empty text.
            Assert.True(Logged("OnShareResult: Fail"));
        }

        [Fact]
        public void BindingAThirdPartyAccountEntersTheGame()
        {
            StartToLogin();
            GameManager.Instance.Bind3rdPlatform_CSharp(1);
            // The stub's user id is "local_" plus the platform name, so id 1 is expected to map to
            // WeChat.
            Assert.True(Logged("EnterGame: 1 local_WeChat"));
        }
    }
}
