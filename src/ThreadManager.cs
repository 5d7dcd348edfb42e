/*
 * AddEvent queues a job and its callback in a blocking collection, which a single background
 * thread started in Awake drains in order. The worker never calls a callback directly: it wraps
 * each result in an action, queues that action under a lock, and Update runs the queued actions on
 * the main thread. OnDestroy closes the collection, so the worker finishes the jobs already queued
 * and then ends.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using UnityEngine;

namespace SimpleFramework.Manager
{
    /// <summary>
    /// 工作线程：校验MD5、下载文件，结果在主线程的Update里回调
    /// </summary>
    public class ThreadManager : MonoBehaviour
    {
        BlockingCollection<KeyValuePair<ThreadEvent, Action<NotiData>>> mEvents = new BlockingCollection<KeyValuePair<ThreadEvent, Action<NotiData>>>();
        Queue<Action> mResults = new Queue<Action>();

        void Awake()
        {
            Thread thread = new Thread(OnWork);
            thread.IsBackground = true;
            thread.Start();
        }

        void OnDestroy()
        {
            // After this, AddEvent throws InvalidOperationException, and the worker's loop ends
            // once the queue is empty.
            mEvents.CompleteAdding();
        }

        public void AddEvent(ThreadEvent ev, Action<NotiData> func)
        {
            mEvents.Add(new KeyValuePair<ThreadEvent, Action<NotiData>>(ev, func));
        }

        void Update()
        {
            while (true)
            {
                Action result;
                lock (mResults)
                {
                    // Returns as soon as the queue is empty. The lock is released before an action
                    // runs, so the worker can keep posting while callbacks run.
                    if (mResults.Count == 0) return;
                    result = mResults.Dequeue();
                }
                result();
            }
        }

        void Post(Action result)
        {
            lock (mResults)
            {
                mResults.Enqueue(result);
            }
        }

        void OnWork()
        {
            foreach (KeyValuePair<ThreadEvent, Action<NotiData>> item in mEvents.GetConsumingEnumerable())
            {
                ThreadEvent ev = item.Key;
                Action<NotiData> func = item.Value;
                try
                {
                    // Keys other than these two are taken off the queue and dropped without a
                    // callback.
                    if (ev.Key == "CheckMD5")
                    {
                        string file = ev.evParams[0].ToString();
                        string md5 = Convert.ToHexString(MD5.HashData(File.ReadAllBytes(file)));
                        // evParams[0] is the file path and evParams[1] the expected hash. Case is
                        // ignored, because ToHexString gives upper case.
                        bool match = string.Equals(md5, ev.evParams[1].ToString(), StringComparison.OrdinalIgnoreCase);
                        Post(delegate { func(new NotiData(match ? "MD5Match" : "MD5NotMatch", file)); });
                    }
                    else if (ev.Key == "UpdateDownload")
                    {
                        OnDownload(ev.evParams[0].ToString(), ev.evParams[1].ToString(), func);
                    }
                }
                catch (Exception e)
                {
                    // Any failure, such as a missing file or a network error, is only logged on
                    // the main thread, and the callback is not called.
                    Post(delegate { Debug.LogError(ev.Key + " failed: " + e.Message); });
                }
            }
        }

        void OnDownload(string url, string file, Action<NotiData> func)
        {
            using (WebResponse response = WebRequest.Create(url).GetResponse())
            using (Stream input = response.GetResponseStream())
            using (FileStream output = File.Create(file))
            {
                byte[] buffer = new byte[8192];
                long done = 0;
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                    done += read;
                    // Progress is the fraction received, so 4096 of 16384 bytes gives 0.25. When
                    // the length is unknown, ContentLength is -1 and progress stays 0.
                    double progress = response.ContentLength > 0 ? (double)done / response.ContentLength : 0;
                    // One progress callback is posted for every read, so a large file produces
                    // many updates.
                    Post(delegate { func(new NotiData("UpdateProgress", progress)); });
                }
            }
            Post(delegate { func(new NotiData("UpdateDownload", file)); });
        }
    }
}
