/*
 * Drives channel-SDK login end to end. A loopback TCP listener, set as the default web proxy,
 * answers every HTTP login check with a one-byte body. Callbacks are then posted to GameManager
 * and the forced-logout reason is read from the log. A check answer of "0" lets login through, and
 * any other answer is expected to fail it.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LoginTests : GameTest
    {
        string mCheckAnswer = "0";
        string mCheckRequest;

        /// <summary>
        /// 代理到本机的监听，答登录校验
        /// </summary>
        void ServeLoginCheck(TcpListener listener)
        {
            TcpClient client;
            // Accept returns null once listener.Stop() makes AcceptTcpClient throw, which ends
            // this thread.
            while ((client = Accept(listener)) != null)
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    // Through a proxy, the request line carries the full URL, query included,
                    // followed by " HTTP/1.1".
                    mCheckRequest = new StreamReader(stream).ReadLine();
                    // The single-character answer matches Content-Length: 1. Connection: close
                    // ends each exchange, so each check uses a new connection.
                    byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 1\r\nConnection: close\r\n\r\n" + mCheckAnswer);
                    stream.Write(answer, 0, answer.Length);
                }
            }
        }

        static TcpClient Accept(TcpListener listener)
        {
            try
            {
                return listener.AcceptTcpClient();
            }
            catch (SocketException)
            {
                return null;
            }
        }

        void LoginCallback(string result)
        {
            // The logs are cleared first, so the asserts after each callback see only that
            // callback's output.
            mLogs.Clear();
            PlayerLoop.Post("GameManager", "YijieLoginCallback", result);
            // Posted messages are delivered at the start of Frame, so one frame is enough.
            PlayerLoop.Frame();
        }

        [Fact]
        public void LoginThroughTheChannelSdk()
        {
            // Port 0 lets the OS pick a free port, which is read back from LocalEndpoint for the
            // proxy.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(delegate () { ServeLoginCheck(listener); }) { IsBackground = true }.Start();
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            try
            {
                StartToLogin();
                // An empty line counts as the Return key.
                Input.Enter("");
                RunUntil(delegate { return Logged("EnterGame: 13 localplayer"); });
                Assert.True(Logged("ClearUserData"));
                // The trailing space in the pattern requires the sess digits to end the query
                // string.
                Assert.Matches("app=local&sdk=local&uin=localplayer&sess=[0-9]+ ", mCheckRequest);
                RunUntil(delegate { return GameStartUI.Instance == null; });

                // A different channel user id than the one logged in is expected to count as a
                // switch of account.
                LoginCallback("{\"result\":\"1\",\"userinfo\":{\"channelid\":\"c\",\"channeluserid\":\"other\",\"token\":\"t\",\"productcode\":\"p\"}}");
                Assert.True(Logged("OnForceUserLogout: 用户切换账号"));
                mCheckAnswer = "1";
                LoginCallback("{\"result\":\"1\",\"userinfo\":{\"channelid\":\"c\",\"channeluserid\":\"other\",\"token\":\"t\",\"productcode\":\"p\"}}");
                Assert.True(Logged("OnForceUserLogout: 登录失败"));
                LoginCallback("not json");
                Assert.True(Logged("OnForceUserLogout: 登录失败"));
                LoginCallback("{\"result\":\"1\"}");
                Assert.True(Logged("OnForceUserLogout: 登录失败"));

                mLogs.Clear();
                SimpleFramework.Manager.GameManager.Instance.UserLogout();
                PlayerLoop.Frame();
                Assert.False(Logged("OnForceUserLogout"));
                SimpleFramework.Manager.GameManager.Instance.YijieLogout();
                PlayerLoop.Frame();
                Assert.True(Logged("OnForceUserLogout: 用户登出账号"));

                // With the listener stopped, the login check cannot connect, and that too must end
                // in a failed login.
                listener.Stop();
                LoginCallback("{\"result\":\"1\",\"userinfo\":{\"channelid\":\"c\",\"channeluserid\":\"other\",\"token\":\"t\",\"productcode\":\"p\"}}");
                Assert.True(Logged("OnForceUserLogout: 登录失败"));
            }
            finally
            {
                // The proxy is process-wide, so it is restored even if an assert fails.
                WebRequest.DefaultWebProxy = proxy;
                listener.Stop();
            }
        }
    }
}
