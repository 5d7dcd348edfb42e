/*
 * Device-level checks of the game manager: local notifications are scheduled relative to the
 * current time and cleared when the app resumes, and an Escape key press ends the player loop and
 * destroys the manager.
 */
using SimpleFramework.Manager;
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DeviceTests : GameTest
    {
        [Fact]
        public void NotificationsAreScheduledAheadAndCancelledOnResume()
        {
            StartToLogin();
            GameManager.Instance.NotificationMessage("later", 60);
            // A non-repeating time already in the past is expected to schedule nothing, so only
            // the 60-second entry is left.
            GameManager.Instance.NotificationMessage("past", DateTime.Now.AddHours(-1), false);
            Assert.Single(LocalNotification.scheduled);
            // The entry is indexed by id 1, and the range allows up to 2 seconds to pass before
            // the check.
            Assert.InRange(LocalNotification.scheduled[1], 58, 60);
            GameManager.Instance.NotificationMessage("daily", DateTime.Now.AddHours(-1), true);
            // A repeating time one hour in the past is expected to move forward one day, to 24h −
            // 1h = 82800 s ahead, with 2 s of slack.
            Assert.InRange(LocalNotification.scheduled[2], 23 * 60 * 60 - 2, 23 * 60 * 60);
            Assert.Equal(24 * 60 * 60, LocalNotification.repeating[2]);
            // This is sent directly, not through Post, so it takes effect without a frame.
            GameObject.Find("GameManager").SendMessage("OnApplicationPause", false);
            Assert.Empty(LocalNotification.scheduled);
        }

        [Fact]
        public void EscapeEndsTheGame()
        {
            StartToLogin();
            // The line becomes KeyCode.Escape for GetKeyDown on the next frame.
            Input.Enter("Escape");
            RunUntil(delegate { return Logged("确认退出游戏"); });
            // Run returns only after Application.Quit sets the quit flag, so reaching the next
            // line shows that the game quit by itself after the confirmation.
            PlayerLoop.Run();
            Assert.True(Logged("~GameManager was destroyed"));
        }
    }
}
