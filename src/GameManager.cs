/*
 * Drives game startup and acts as the C# side that Lua script code calls into. On first run it
 * copies the packaged resources listed in files.txt into the data directory. It then downloads the
 * server's file list, checks local copies by MD5 through worker-thread events, and, once the start
 * UI permits, downloads the changed files one at a time, waiting on thread callbacks that fill
 * shared lists. After that it initializes resources and lets the start UI launch Lua. It also
 * forwards frame, pause and destroy events to Lua, schedules local notifications, shares
 * screenshots, and handles a native channel login that is verified remotely before entering the
 * game.
 */
using SimpleFramework.Xml;
using System;
using System.Text;
using System.Net;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;
using System.Collections;

namespace SimpleFramework.Manager
{
    /// <summary>
    /// 游戏管理器，包括资源更新，游戏启动
    /// </summary>
    public class GameManager : LuaBehaviour
    {
        /// <summary>
        /// Result codes that arrive in the "result" field of the login callback JSON;
        /// YijieLoginCallback compares them as strings, and any other value is treated as a failed
        /// login.
        /// </summary>
        private const string LoginResult_Logout = "0";
        private const string LoginResult_Login_Success = "1";
        private const string LoginResult_Login_Failed = "2";

        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so it is null before the object wakes and after
        /// it is destroyed.
        /// </summary>
        public static GameManager Instance;

        /// <summary>
        /// Tracks whether OnLogReceived is subscribed to Application.logMessageReceived, so
        /// SetLogReceive never adds or removes the handler twice.
        /// </summary>
        bool isLogReceiveOn = false;
        /// <summary>
        /// Set by CleanNotification and consumed by the next Update, which splits the notification
        /// cleanup across two frames.
        /// </summary>
        bool mNeedCleanNotificationStep2 = false;
        /// <summary>
        /// Highest local notification id handed out so far; ids start at 1, and CleanNotification
        /// cancels 1 through this value and then resets it to zero.
        /// </summary>
        int mNotifyCount = 0;

        /// <summary>
        /// Static so it survives across instances; it marks a logout the player started from the
        /// in-game switch-account button, so the logout callback that follows is not reported to
        /// Lua as a forced logout.
        /// </summary>
        private static bool isLogoutByButtonInGame = false;

        /// <summary>
        /// Entry points of the native helper library. Each takes the raw Android activity handle
        /// from GetJavaActivity, so they can only be called on Android.
        /// </summary>
        [DllImport("gangaOnlineUnityHelper")]
        private static extern void login (IntPtr context, string customParams);

        [DllImport("gangaOnlineUnityHelper")]
        private static extern void logout (IntPtr context, string customParams);

        [DllImport("gangaOnlineUnityHelper")]
        private static extern void setLoginListener (IntPtr context, string gameObject, string listener);

		[DllImport("gangaOnlineUnityHelper")]
		private static extern void setRoleData(IntPtr context, string roleId, string roleName, string roleLevel, string zoneId, string zoneName);
		
		[DllImport("gangaOnlineUnityHelper")]
		private static extern void setData(IntPtr context, string key, string value);

        /// <summary>
        /// Local paths whose download has finished. OnThreadCompleted fills this list, and IsDownOK
        /// polls it so the update coroutine can wait on each file.
        /// </summary>
        List<string> downloadFiles = new List<string>();
        /// <summary>
        /// Maps each local path to its download URL and listed size. Missing files are added
        /// directly; files present locally are added too but removed again when their MD5 matches,
        /// so after checking only files that need downloading remain.
        /// </summary>
        Dictionary<string, UpdateFileInfo> updateMap = new Dictionary<string, UpdateFileInfo>();
        /// <summary>
        /// Local files whose MD5 check is still pending; the update coroutine waits until the
        /// thread callbacks have removed every entry.
        /// </summary>
        List<string> toCheckMD5Files = new List<string>();
        /// <summary>
        /// Name of the file whose MD5 check last finished; the check loop shows it in the start UI
        /// and then clears it.
        /// </summary>
        string currentCheckingFileName = string.Empty;
        string mWebUrl = string.Empty;
        string mResourceUrl = string.Empty;

        /// <summary>
        /// Channel user id of the last successful login. Static, and empty until the first login; a
        /// later login with a different id is treated as an account switch.
        /// </summary>
        private static string lastLoginChannelUserId = string.Empty;

        public string WebUrl
        {
            get { return mWebUrl; }
            set { mWebUrl = value; }
        }

        public string ResourceUrl
        {
            get { return mResourceUrl; }
            set { mResourceUrl = value; }
        }

        /// <summary>
        /// Registers the singleton and, if no share manager exists yet, instantiates the share
        /// handler prefab from Resources.
        /// </summary>
        void Awake()
        {
            // Assigned before anything else so other scripts can reach this object through
            // Instance from their own Awake or Start.
            Instance = this;

            if (ShareManager.Instance == null)
            { 
                GameObject prefab = Resources.Load("Prefab/ShareSDKHandler") as GameObject;
                Instantiate(prefab);
            }
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // Local save data is loaded before extraction starts, and CheckExtractResource only
            // launches coroutines, so Init returns while extraction and updating continue over
            // later frames.
            DontDestroyOnLoad(gameObject);  //防止销毁自己
            GameStartUI.Instance.SetInfo("正在读取本地存档");
            Singleton<LocalDataManager>.Instance.InitLocalDataManagerAndLoad();
            CheckExtractResource(); //释放资源
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Application.targetFrameRate = 60;  //设置目标祯率
            // 这套5.3的build系统，加载单个的asset还是没有问题的，打进包并且能取到。
            AudioClip clip = Resources.Load("Audio/BGM_main") as AudioClip;
            // Registered here so the main background music is available before the asset bundles
            // finish extracting and updating.
            MusicManager.Add("BGM_main", clip);
        }
        /// <summary>
        /// 初始化GUI
        /// </summary>
        public void InitGui()
        {
            // If an object named "GUI" already exists, nothing is created, so calling this more
            // than once yields a single GUI instance.
            string guiName = "GUI";
            GameObject gui = GameObject.Find(guiName);
            if (gui != null)
            {
                return;
            }
            GameObject prefab = Util.LoadPrefab(guiName);
            gui = Instantiate(prefab) as GameObject;
            gui.name = guiName;
        }
        /// <summary>
        /// 释放资源
        /// </summary>
        public void CheckExtractResource()
        {
            // Extraction counts as done only if the data directory, its lua subfolder and the file
            // list all exist; if any is missing, the whole directory is extracted again.
            bool isExists = Directory.Exists(Util.DataPath) &&
              Directory.Exists(Util.DataPath + "lua/") &&
              File.Exists(Util.DataPath + "files.txt");
            if (isExists)
            {
                StartCoroutine(OnUpdateResource());
                return;   //文件已经解压过了
            }

            StartCoroutine(OnExtractResource());    //启动释放协成 
        }
        /// <summary>
        /// 第一次游戏发布的资源应该是不少的，所以第一次运行需要解压，并更新
        /// </summary>
        /// <returns></returns>
        IEnumerator OnExtractResource()
        {
            // Wipes and rebuilds the data directory from the packaged copy, then chains into
            // OnUpdateResource, so a first launch always goes through extraction and then the
            // update check.
            string dataPath = Util.DataPath;  //数据目录
            string resPath = Util.AppContentPath(); //游戏包资源目录

            // Any existing data directory is deleted recursively, which also removes files
            // downloaded by earlier updates.
            if (Directory.Exists(dataPath))
            {
                //如果目录存在，清理掉这个目录，准备解压
                Directory.Delete(dataPath, true);
            }
            //创建解压的目标目录
            Directory.CreateDirectory(dataPath);

            // The file list is copied first because the per-file loop below reads the copied list
            // to learn which files to extract.
            string infile = resPath + "files.txt";
            string outfile = dataPath + "files.txt";
            if (File.Exists(outfile))
            {
                File.Delete(outfile);
            }
            string message = "正在解包文件:>files.txt";
            Debug.Log(message);
            facade.SendMessageCommand("UpdateMessage", message);

            // On Android the packaged content sits inside the APK and cannot be reached with File
            // APIs, so it is read through WWW; other platforms copy straight from the file system.
            if (Application.platform == RuntimePlatform.Android)
            {
                //解压所有游戏资源到Android手机 
                WWW www = new WWW(infile);
                yield return www;
                if (www.isDone)
                {
                    File.WriteAllBytes(outfile, www.bytes);
                }
                yield return 0;
            }
            else
            {
                File.Copy(infile, outfile, true);
            }
            // Yielding between files lets the start UI redraw while a long extraction runs.
            yield return new WaitForEndOfFrame();


            //释放所有文件到数据目录
            string[] files = File.ReadAllLines(outfile);
            foreach (var file in files)
            {
                // Only the first '|' field, the relative path, is used here; for example,
                // "lua/main.lua|md5|size" copies resPath + "lua/main.lua" to dataPath +
                // "lua/main.lua".
                string[] fs = file.Split('|');
                infile = resPath + fs[0];
                outfile = dataPath + fs[0]; 

                message = "正在解包文件:>" + fs[0];
                Debug.Log("正在解包文件:>" + infile);
                GameStartUI.Instance.SetInfo("正在解包文件", Path.GetFileNameWithoutExtension(infile));
                facade.SendMessageCommand("UpdateMessage", message);

                string dir = Path.GetDirectoryName(outfile);
                // Subdirectories named in the relative path are created before writing, because
                // File.WriteAllBytes and File.Copy do not create folders.
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);

                if (Application.platform == RuntimePlatform.Android)
                {
                    WWW www = new WWW(infile);
                    yield return www;

                    if (www.isDone)
                    {
                        File.WriteAllBytes(outfile, www.bytes);
                    }
                    yield return 0;
                }
                else
                {
                    if (File.Exists(outfile))
                    {
                        File.Delete(outfile);
                    }
                    File.Copy(infile, outfile, true);
                }
                yield return new WaitForEndOfFrame();
            }
            message = "解包完成!!!";
            facade.SendMessageCommand("UpdateMessage", message);

            yield return new WaitForSeconds(0.1f);

            //释放完成，开始启动更新资源
            StartCoroutine(OnUpdateResource());
        }

        /// <summary>
        /// 启动更新下载，这里只是下载资源，和转换AB不是一回事
        /// </summary>
        IEnumerator OnUpdateResource()
        {
            // Both lists are cleared so a repeated update run does not treat files from an earlier
            // run as already downloaded or still being checked.
            downloadFiles.Clear();
            toCheckMD5Files.Clear();

            GameStartUI.Instance.SetInfo("正在下载资源列表");

            string dataPath = Util.DataPath;  //数据目录
            // The list and every file URL carry a timestamp query, such as
            // "files.txt?v=20240101120000", so each request has a new URL and a cached copy is not
            // reused.
            string url = ResourceUrl + "Android/";
            string timeStamp = DateTime.Now.ToString("yyyyMMddHHmmss");
            string listUrl = url + "files.txt?v=" + timeStamp;

            Debug.LogWarning("LoadUpdate---->>>" + listUrl);

            WWW www = new WWW(listUrl);
            yield return www;

            // If the list download fails, the coroutine reports it with an empty file name and
            // stops, so resources are never initialized on this path.
            if (www.error != null)
            {
                //下载出错
                OnUpdateFailed(string.Empty);
                yield break;
            }
            if (!Directory.Exists(dataPath))
            {
                Directory.CreateDirectory(dataPath);   //解包文件过程中可能已经创建目录，这里避免重复创建目录
            }

            UnityEngine.Debug.Log(string.Format("dataPath:{0}", dataPath));
            string filesText = www.text;
            // Each line has the form relative path|md5|size; blank lines, including the one after
            // a trailing newline, are skipped below.
            string[] files = filesText.Split('\n');   //逐行读取，避免文件太长

            string message = string.Empty;
            updateMap.Clear();
            for (int i = 0; i < files.Length; i++)
            {
                if (string.IsNullOrEmpty(files[i])) continue;

                //行结构如下:  meun.assetbundle|10986eafcb7585518b3a854b9464fc08|16114
                string[] keyValue = files[i].Split('|');   //相对路径，md5，文件长度
                string f = keyValue[0];   
                //本地保存文件路径
                string localfile = (dataPath + f).Trim();  //去除左右空格
                // Entries whose resolved path falls outside the data directory are skipped, so a
                // list line such as "../x" cannot write beyond it.
                if (!IsInsideFolder(dataPath, localfile))
                {
                    Debug.LogWarning("Skip file outside data path: " + f);
                    continue;
                }
                string path = Path.GetDirectoryName(localfile);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                //构建服务器文件路径
                string fileUrl = url + keyValue[0] + "?v=" + timeStamp;
                //判断是否是相同文件
                GameStartUI.Instance.SetInfo("正在校验文件", Path.GetFileNameWithoutExtension(keyValue[0]));
                // A missing local file goes straight into updateMap. An existing one is queued for
                // a thread MD5 check and added to updateMap as well, and the MD5Match callback
                // removes it again. A path listed twice makes Dictionary.Add throw, and a
                // non-numeric size makes double.Parse throw.
                bool canUpdate = !File.Exists(localfile);  //如果本地不存在改文件，直接执行更新
                if (!canUpdate)
                {
                    //需要将服务器Md5和本地Md5比较，不一致就需要更新
                    string remoteMd5 = keyValue[1].Trim();
                    ThreadEvent ev = new ThreadEvent();
                    ev.Key = "CheckMD5";
                    ev.evParams.AddRange(new object[] { localfile, remoteMd5 });
                    ThreadManager.AddEvent(ev, OnThreadCompleted);  //计算文件csm
                    toCheckMD5Files.Add(localfile);
                    updateMap.Add(localfile, new UpdateFileInfo(fileUrl, double.Parse(keyValue[2].Trim()))); 
                }
                else
                {
                    GameStartUI.Instance.SetInfo("正在校验文件", Path.GetFileNameWithoutExtension(keyValue[0]));
                    updateMap.Add(localfile, new UpdateFileInfo(fileUrl, double.Parse(keyValue[2].Trim())));
                }
            }
            // Blocks until every queued MD5 check has answered, showing the most recently checked
            // file name once per report.
            while(toCheckMD5Files.Count != 0)
            {
                if (!string.IsNullOrEmpty(currentCheckingFileName))
                {
                    GameStartUI.Instance.SetInfo("正在校验文件", currentCheckingFileName);
                    currentCheckingFileName = string.Empty;
                }

                yield return new WaitForEndOfFrame();

            }
            // Calculate total download size in MB
            double totalFileSize = 0f;
            foreach(var pair in updateMap)
            {
                totalFileSize += pair.Value.size;
            }

            // The start UI is given the file count and summed size and decides whether to allow
            // the download; the coroutine waits each frame until it does.
            GameStartUI.Instance.RequireUpdateResource(updateMap.Count, totalFileSize);
            while (!GameStartUI.Instance.IsUpdatePermitted())
            {
                yield return new WaitForEndOfFrame();
            }

            // Files are fetched one at a time. Each download is queued and then polled until its
            // path shows up in downloadFiles.
            int downFileCount = 0;
            double downFileSize = 0;
            foreach (var pair in updateMap)
            {
                string localfile = pair.Key;
                string fileUrl = pair.Value.url;
                double fileSize = pair.Value.size;
                downFileCount++;
                downFileSize += fileSize;

                // Progress is reported as the size finished before this file: with sizes 2 and 3,
                // the first call passes (1, 0) and the second passes (2, 2).
                GameStartUI.Instance.OnUpdateResource(downFileCount, downFileSize - fileSize);
                GameStartUI.Instance.SetInfo(string.Format("文件更新 {0}/{1}", downFileCount, updateMap.Count), Path.GetFileNameWithoutExtension(localfile));

                Debug.Log(fileUrl + "\t(" + downFileCount + "/" + updateMap.Count + ")【" + downFileSize + "MB/" + totalFileSize + "MB】");
                message = "downloading>>" + fileUrl;
                facade.SendMessageCommand("UpdateMessage", message);
                BeginDownload(fileUrl, localfile);
                while(!IsDownOK(localfile))
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            yield return new WaitForEndOfFrame();

            message = "更新完成!!";
            facade.SendMessageCommand("UpdateMessage", message);

            // Once all downloads are in, resource initialization starts, and OnResourceInited runs
            // when it completes.
            ResManager.initialize(OnResourceInited);  //开始代码阶段的启动
        }

        bool IsDownOK(string file)
        {
            return downloadFiles.Contains(file);
        }

        /// <summary>
        /// Both paths are resolved with Path.GetFullPath, and the root gets a trailing separator so
        /// a sibling folder with a longer name does not match. For example, root "/data/app"
        /// becomes "/data/app/", so "/data/appx/f" is rejected and "/data/app/../f" resolves
        /// outside it. The ordinal comparison is case-sensitive, and an empty baseDir means the
        /// current directory.
        /// </summary>
        private static bool IsInsideFolder(string baseDir, string file)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? Directory.GetCurrentDirectory() : baseDir);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string full = Path.GetFullPath(file);
            return full.StartsWith(root, StringComparison.Ordinal);
        }

        /// <summary>
        /// Queues an "UpdateDownload" thread event; its completion comes back through
        /// OnThreadCompleted, which adds the file to downloadFiles.
        /// </summary>
        void BeginDownload(string url, string file)
        {     //线程下载
            ThreadEvent ev = new ThreadEvent();
            ev.Key = "UpdateDownload";
            ev.evParams.AddRange(new object[] { url, file });
            ThreadManager.AddEvent(ev, OnThreadCompleted);   //线程完成后返回
        }

        /// <summary>
        /// Receives every thread event result. Download completions and MD5 results update the
        /// shared lists that the update coroutine is polling, and progress values go to the start
        /// UI.
        /// </summary>
        void OnThreadCompleted(NotiData data)
        {
            switch (data.evName)
            {
                case "UpdateExtract":   //解压一个
                    {
                        break;
                    }
                case "UpdateProgress":  //更新下载进度
                    {
                        GameStartUI.Instance.OnProgressUpdateResource((double)data.evParam);
                        break;
                    }
                case "UpdateDownload":  //下载完成一个
                    {
                        downloadFiles.Add(data.evParam.ToString());
                        break;
                    }
                case "MD5Match":   //md5校验相同，不需要下载
                    {
                        // A matching MD5 takes the file out of updateMap, so it is neither counted
                        // nor downloaded.
                        string file = data.evParam.ToString();
                        updateMap.Remove(file);
                        // The display name comes from the part after the last '/', so for
                        // "a/b/ui.assetbundle" the UI shows "ui".
                        var pathParts = file.Split('/');
                        var fileName = Path.GetFileNameWithoutExtension(pathParts[pathParts.Length - 1]);
                        currentCheckingFileName = fileName;
                        toCheckMD5Files.Remove(file);
                        break;
                    }
                case "MD5NotMatch":  //md5校验不同，删除本地文件
                    {
                        string file = data.evParam.ToString();
                        // A changed local file is deleted but stays in updateMap, so the download
                        // loop fetches it again.
                        File.Delete(file);

                        var pathParts = file.Split('/');
                        var fileName = Path.GetFileNameWithoutExtension(pathParts[pathParts.Length - 1]);
                        currentCheckingFileName = fileName;
                        toCheckMD5Files.Remove(file);
                        break;
                    }
            }
        }

        //启动lua代码逻辑
        public void OnResourceInited()
        {
            if (GameStartUI.Instance != null)
            {
                GameStartUI.Instance.GameStartReady();
            }
        }

        /// <summary>
        /// Starts the Lua runtime and loads the network and GameManager scripts. Setting
        /// LuaBehaviour.initialize then turns on the per-frame Lua calls in Update, LateUpdate and
        /// FixedUpdate.
        /// </summary>
        public void LuaGameStart()
        {
            LuaManager.Start();
            LuaManager.DoFile("Logic/Network");         //加载网络  
            LuaManager.DoFile("Logic/GameManager");     //GameManager.lua
            LuaBehaviour.initialize = true;

            // Lua returns panel names; blank ones are skipped, and each other name gets "Panel"
            // appended and is loaded from View/, so "Login" loads "View/LoginPanel".
            object[] objs = CallMethod("LuaScriptPanel");   //开始加载lua里所有面板
            foreach (object classPath in objs)
            {
                string panelName = classPath.ToString().Trim();
                if (string.IsNullOrEmpty(panelName))
                {
                    continue;
                }
                panelName = panelName + "Panel";
                LuaManager.DoFile("View/" + panelName);
            }

            // Called only after every panel script has loaded, so Lua's OnInitOK can rely on all
            // panels being defined.
            CallMethod("OnInitOK", this.gameObject);   //初始化完成
        }

        void OnUpdateFailed(string file)
        {
            string message = "更新失败!>" + file;
            facade.SendMessageCommand("UpdateMessage", message);
        }

        #region unity逻辑

        /// <summary>
        /// unity更新逻辑
        /// </summary>
        void Update()
        {
            // Lua is ticked only once LuaGameStart has set the initialize flag, so frames before
            // that skip the Lua update.
            base.Update();
            if (LuaManager != null && LuaBehaviour.initialize)
            {
                LuaManager.Update();
            }
            
            // The flag set by CleanNotification is handled here, one frame after the notifications
            // were cancelled, and it is cleared before the step runs.
            if(mNeedCleanNotificationStep2)
            {
                // 守护线程在游戏启动时关闭Notification后，会清一次界面上的通知。然后开启Notification。
                // 现在需要关闭界面上的通知。暂时推迟一桢进行，直接调用可能会导致黑屏，原因尚未确认。
                mNeedCleanNotificationStep2 = false;
                CleanNotification_Step2();
            }

            // On Android the back key, which arrives as Escape, asks the Java activity to show its
            // exit dialog.
            if (Input.GetKeyDown(KeyCode.Escape) && Application.platform == RuntimePlatform.Android)
            {
                showEndGameDialog();
            }

        }

        void LateUpdate()
        {
            if (LuaManager != null && LuaBehaviour.initialize)
            {
                LuaManager.LateUpate();
            }
                
        }

        void FixedUpdate()
        {
            if (LuaManager != null && LuaBehaviour.initialize)
            {
                LuaManager.FixedUpdate();
            }
        }

        /// <summary>
        /// 销毁
        /// </summary>
        void OnDestroy()
        {
            // Lua's OnDestroy runs before the Lua manager is destroyed below, while the Lua state
            // can still handle the call.
            CallMethod("OnDestroy");
            Instance = null;
            if (NetManager != null)
            {
                NetManager.Unload();             
            }
            if (LuaManager != null)
            {
                LuaManager.Destroy();
            }

            #region 删除控制器
            // Unregisters the managers and the StartUp command from the facade so they are not
            // left behind once this object is gone.
            Singleton<Facade>.Instance.RemoveManager("LuaScriptMgr");
            Singleton<Facade>.Instance.RemoveManager("PanelManager");
            Singleton<Facade>.Instance.RemoveManager("MusicManager");
            Singleton<Facade>.Instance.RemoveManager("TimeManager");
            Singleton<Facade>.Instance.RemoveManager("ResourceManager");
            Singleton<Facade>.Instance.RemoveManager("ThreadManager");
            Singleton<Facade>.Instance.RemoveManager("GameManager");
            Singleton<Facade>.Instance.RemoveCommand("StartUp");
            #endregion
            Debug.Log("~GameManager was destroyed");
        }

        public void IAPSuccess(string receipt)
        {
            CallMethod("IAPSuccess", receipt);
        }

        public void IAPFailed()
        {
            CallMethod("IAPFailed");
        }

        #endregion

        /// <summary>
        /// Called from Lua once it has started; the start screen is destroyed, if it still exists.
        /// </summary>
        public void OnLuaStart()
        {
            if (GameStartUI.Instance != null)
            {
                GameStartUI.Instance.DestroySelf();
            }
        }

        /// <summary>
        /// The pause state is always passed to Lua; on resume, the scheduled local notifications
        /// are also cancelled.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            CallMethod("OnApplicationPause", pauseStatus);
            if (pauseStatus)
            {
            }
            else
            {
                CleanNotification();
            }
        }

        /// <summary>
        /// Schedules for today at the given hour on the hour; an hour outside 0–23 makes the
        /// DateTime constructor throw ArgumentOutOfRangeException.
        /// </summary>
        public void NotificationMessage(string message, int hour, bool isRepeatDay)
        {
            int year  = System.DateTime.Now.Year;
            int month = System.DateTime.Now.Month;
            int day   = System.DateTime.Now.Day;
            DateTime newDate = new DateTime(year, month, day, hour, 0, 0);
            NotificationMessage(message, newDate, isRepeatDay);
        }

        /// <summary>
        /// One-shot notification the given number of seconds from now; a zero or negative value
        /// gives a time that is not in the future, so nothing is scheduled.
        /// </summary>
        public void NotificationMessage(string message, int nextSeconds)
        {
            DateTime newDate = System.DateTime.Now.AddSeconds(nextSeconds);
            NotificationMessage(message, newDate, false);
        }

        /// <summary>
        /// A past time is pushed forward a day at a time only for daily repeats; a past one-shot
        /// time is dropped without sending anything. For example, at 21:00 a daily notification for
        /// 20:00 moves to tomorrow 20:00, a delay of about 82800 seconds repeating every 86400.
        /// </summary>
        public void NotificationMessage(string message, DateTime newDate, bool isRepeatDay)
        {
            while (isRepeatDay && newDate <= System.DateTime.Now)
            {
                newDate = newDate.AddDays(1);   // 每天重复的通知，今天的时间已过就从明天开始
            }
            if (newDate > System.DateTime.Now) 
            {
                // The id is incremented before use, so the first notification gets id 1, matching
                // the 1-based cancel loop in CleanNotification.
                ++mNotifyCount;
                long delay = (long)(newDate - System.DateTime.Now).TotalSeconds;
                LocalNotification.SendNotification
                    (   mNotifyCount
                    ,   delay                           // 相对时间(秒)
                    ,   isRepeatDay ? 24 * 60 * 60 : 0  // 重复间隔(秒)，0为不重复
                    ,   "妖怪手帐"                     // title
                    ,   message                         // message
                    ,   new Color32(0xff, 0x44, 0x44, 0xff)
                    ,   true                            // sound?
                    ,   true                            // vibrate
                    ,   true                            // light
                    ,   ""                              // icon
                    ,   LocalNotification.NotificationExecuteMode.Inexact
                    );
            }
        }

        /// <summary>
        /// Cancels ids 1 through mNotifyCount, then resets the counter so new notifications start
        /// again at id 1.
        /// </summary>
        private void CleanNotification()
        {
            for(int i = 0; i < mNotifyCount; ++ i)
            {
                LocalNotification.CancelNotification(i+1);
            }
            mNotifyCount = 0;

            mNeedCleanNotificationStep2 = true; // 推迟一桢执行BroadcastMessage函数
        }

        private void CleanNotification_Step2()
        {
        }

        /// <summary>
        /// Stores Lua's save string in the local game data and writes it out straight away;
        /// GetLuaSaveData reads back the same field.
        /// </summary>
        public void Save(string luaSaveData)
        {
            Singleton<LocalDataManager>.Instance.gameData.luaSaveData = luaSaveData;
            Singleton<LocalDataManager>.Instance.Save();
        }

        public string GetLuaSaveData()
        {
            return Singleton<LocalDataManager>.Instance.gameData.luaSaveData;
        }

        /// <summary>
        /// Passes the account check result from Lua to the start UI, or only logs it when the start
        /// UI no longer exists.
        /// </summary>
        public void OnLuaDataCheck(bool hasAccount, int platformType)
        {
            UnityEngine.Debug.Log("hasAccount = " + hasAccount + "   platformType = " + platformType);
            if(GameStartUI.Instance != null)
            {
                GameStartUI.Instance.OnLuaDataCheck(hasAccount, platformType);
            }
            else
            {
                UnityEngine.Debug.Log("GameStartUI no exist!");
            }
            
        }

        public void LuaEnterGame(int platformType, string account, string accountToken, string accountExtraInfo)
        {
            CallMethod("EnterGame", platformType, account, accountToken, accountExtraInfo);
        }

		/// <summary>
		/// Cancels any existing authorization for the platform before requesting user info, so the
		/// player is asked to authorize again.
		/// </summary>
		public void Bind3rdPlatform_CSharp(int platformType)
		{
			ShareManager.Instance.CancelAuthorize(ShareManager.GetPlatformTypeFromSelfDefine(platformType));
			ShareManager.Instance.GetUserInfo(ShareManager.GetPlatformTypeFromSelfDefine(platformType));
		}

		/// <summary>
		/// Builds the path where Application.CaptureScreenshot stores a relative file name: the
		/// project folder in the editor (dataPath without "/Assets") and persistentDataPath on iOS
		/// and Android. On any other platform the prefix is empty and the result is "/" plus the
		/// file name.
		/// </summary>
		public string GetFullCaptureFileName()
        {
			string path = "";
            if (Application.platform == RuntimePlatform.WindowsEditor) {
                path = Application.dataPath;
                path = path.Replace("/Assets", "");
            } else if (Application.platform == RuntimePlatform.IPhonePlayer) {
                path = Application.persistentDataPath;
            } else if (Application.platform == RuntimePlatform.OSXEditor) {
                path = Application.dataPath;
                path = path.Replace("/Assets", "");
            } else if (Application.platform == RuntimePlatform.Android) {
                path = Application.persistentDataPath;
            }
			
			return path + "/" + AppConst.CaptureFileName;
        }

        /// <summary>
        /// With isLocalImage, the url is ignored and the captured screenshot path is used instead;
        /// otherwise url is passed on as the content's image source.
        /// </summary>
        private cn.sharesdk.unity3d.ShareContent CreateShareContent(string title, string text, bool isLocalImage, string url)
        {
            if (isLocalImage)
            {
                string imagePath = GetFullCaptureFileName();
                return ShareManager.Instance.CreateShareContentWithLocalImage(text, title, imagePath);
            }
            else
            {
                return ShareManager.Instance.CreateShareContent(text, title, url);
            }
        }

        /// <summary>
        /// Turns the share result into one of "Success", "Cancel", "Fail" or "None" and reports it
        /// to Lua's OnShareResult.
        /// </summary>
        private void ShareResultHandler(ShareSdkResult result)
        {
            string resultString = string.Empty;

            if (result == ShareSdkResult.Success)
            {
                resultString = "Success";
            }
            else if (result == ShareSdkResult.Cancel)
            {
                resultString = "Cancel";
            }
            else if (result == ShareSdkResult.Fail)
            {
                resultString = "Fail";
            }
            else {
                resultString = "None";
            }

            CallMethod("OnShareResult", resultString);
        }

        // MainUI调LUA --> LUA调回CSharp
        public void ShareContentWithLocalImage(string title, string text, bool isLocalImage, string url)
		{
            // Always shares a freshly captured screenshot: CoroutineShare ignores isLocalImage and
            // url and builds local-image content.
            StartCoroutine(CoroutineShare(title, text, isLocalImage, url));
        }

        public void ShareContentWithOnlineImage(string title, string text, string url)
        {
            cn.sharesdk.unity3d.ShareContent content = CreateShareContent(title, text, false, url);
            ShareManager.Instance.DoShare(ShareResultHandler, content);
        }

        // MainUI调LUA --> LUA调回CSharp
        public void ShareGameToFriend(string title, string text, bool isLocalImage, string imageUrl, string shareUrl)
        {
            // The local-image path captures the screen first in a coroutine; otherwise the given
            // image URL is used. Both paths share to the same three platforms.
            if (isLocalImage)
            {
                StartCoroutine(CoroutineShareGame(title, text, shareUrl));
            }
            else
            {
                cn.sharesdk.unity3d.ShareContent content = ShareManager.Instance.CreateShareGameContent(title, text, imageUrl, shareUrl);
                ShareManager.Instance.DoShare(new cn.sharesdk.unity3d.PlatformType[] { cn.sharesdk.unity3d.PlatformType.QQ, cn.sharesdk.unity3d.PlatformType.WeChat, cn.sharesdk.unity3d.PlatformType.WeChatMoments }, ShareResultHandler, content);
            }
        }

		private IEnumerator CoroutineShare(string title, string text, bool isLocalImage, string url)
        {
            // Waits briefly before capturing and again afterwards, so the screenshot file can be
            // written before its path is handed to the share content.
            yield return new WaitForSeconds(0.2f);
            Application.CaptureScreenshot(AppConst.CaptureFileName);
            yield return new WaitForSeconds(1.0f);
            
            cn.sharesdk.unity3d.ShareContent content = CreateShareContent(title, text, true, string.Empty);
            ShareManager.Instance.DoShare(ShareResultHandler, content);
		}

        private IEnumerator CoroutineShareGame(string title, string text, string shareUrl)
        {
            yield return new WaitForSeconds(0.2f);
            Application.CaptureScreenshot(AppConst.CaptureFileName);
            yield return new WaitForSeconds(1.0f);

            cn.sharesdk.unity3d.ShareContent content = ShareManager.Instance.CreateShareGameContentWithLocalImage(title, text, GetFullCaptureFileName(), shareUrl);
            ShareManager.Instance.DoShare(new cn.sharesdk.unity3d.PlatformType[] { cn.sharesdk.unity3d.PlatformType.QQ, cn.sharesdk.unity3d.PlatformType.WeChat, cn.sharesdk.unity3d.PlatformType.WeChatMoments }, ShareResultHandler, content);
        }

        /// <summary>
        /// Returns Unity's current Android activity; this works only on Android, and the other
        /// calls that use it either check the platform or are meant for Android only.
        /// </summary>
        public AndroidJavaObject GetJavaActivity()
        {
            AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            return playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        }

        private void showEndGameDialog()
        {
            AndroidJavaObject javaActivity = GetJavaActivity();
            if (javaActivity != null)
            {
                javaActivity.Call("showEndGameDialog");
            }
        }

        public string GetManifestVersionName()
        {
            // Only Android asks the activity; other platforms get the fixed fallback "1.0", and
            // GetManifestVersionCode likewise returns 0.
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaObject javaActivity = GetJavaActivity();
                return javaActivity.Call<string>("getManifestVersionName");
            }
            else
            {
                return "1.0";
            }
        }

        public int GetManifestVersionCode()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaObject javaActivity = GetJavaActivity();
                return javaActivity.Call<int>("getManifestVersionCode");
            }
            else
            {
                return 0;
            }
        }


        /// <summary>
        /// Subscribes or unsubscribes OnLogReceived once, guarded by isLogReceiveOn, so repeated
        /// calls with the same value change nothing.
        /// </summary>
        public void SetLogReceive(bool isOn)
        {
            if (isOn)
            {
                if (!isLogReceiveOn)
                {
                    isLogReceiveOn = true;
                    Application.logMessageReceived += OnLogReceived;
                    Debug.Log("Set Log Receive -- " + isOn);
                }
            }
            else
            {
                if (isLogReceiveOn)
                {
                    isLogReceiveOn = false;
                    Application.logMessageReceived -= OnLogReceived;
                    Debug.Log("Set Log Receive -- " + isOn);
                } 
            }
        }

        /// <summary>
        /// Forwards every Unity log message, with its stack trace and type, to Lua's OnLogReceived
        /// while logging is enabled.
        /// </summary>
        void OnLogReceived(string logString, string stackTrace, LogType logType)
        {
            CallMethod("OnLogReceived", logString, stackTrace, logType);
        }

        //在SDK初始化完成后再调用
        public string Refresh3rdPlatformLoginInfo(int platformID)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaObject javaActivity = GetJavaActivity();
                return javaActivity.Call<string>("refresh3rdPlatformLoginInfo", platformID);
            }
            else
            {
                return string.Empty;
            }
        }

        private void OnForceUserLogout(string errorInfo)
        {
            CallMethod("OnForceUserLogout", errorInfo);
        }

        //游戏中点击切换账号 需要判断是否是真正的登出
        public void UserLogout()
        {
            // The flag is set before logging out, so the logout result that follows is not
            // reported as a forced logout.
            isLogoutByButtonInGame = true;
            YijieLogout();
        }

		//上传账户数据
		public void UploadUserDataToThirdPlatform(string userId, string roleName,string roleTime,string balance,string eventName)
		{
			// Sends the role data as JSON under the given event name. Level, zone, VIP and guild
			// values are fixed, and roleTime fills both time fields. On "enterServer" the role is
			// also registered with setRoleData, and the same JSON is sent again as "levelup".
			AndroidJavaObject javaActivity = GetJavaActivity();
			Hashtable ht=new Hashtable();
			ht["roleId"]=userId;
			ht["roleName"]=roleName;
			ht["roleLevel"]="1";
			ht["zoneId"]="1";
			ht["zoneName"]="一区";
			ht["balance"]=balance;
			ht["vip"]="1";
			ht["partyName"]="无帮派";
			ht["roleCTime"]=roleTime;
			ht["roleLevelMTime"]=roleTime;
			string json = MiniJSON.jsonEncode(ht);
			setData(javaActivity.GetRawObject(),eventName,json);
			if(eventName=="enterServer")
			{
				setRoleData(javaActivity.GetRawObject(), userId, roleName, "1", "1", "一区");
				setData(javaActivity.GetRawObject(), "levelup", json);
			}
		}
		
        //真正登录功能
        public void YijieLogin()
        {
            // The listener is registered before login so the result is delivered to
            // YijieLoginCallback on the object named "GameManager"; YijieLogout registers the same
            // listener before logging out.
            AndroidJavaObject javaActivity = GetJavaActivity();
            setLoginListener (javaActivity.GetRawObject (), "GameManager", "YijieLoginCallback");
            login (javaActivity.GetRawObject (), "");
        }

        //真正登出功能
        public void YijieLogout()
        {
            AndroidJavaObject javaActivity = GetJavaActivity();
            setLoginListener (javaActivity.GetRawObject (), "GameManager", "YijieLoginCallback");
            logout (javaActivity.GetRawObject (), "");
        }

        //真正的登录回调
        public void YijieLoginCallback(string loginResult)
        {
            // Any JSON that is empty or missing a field ends in OnForceUserLogout("登录失败"), so Lua
            // always hears about a login that did not go through.
            Hashtable ht = (Hashtable) MiniJSON.jsonDecode(loginResult);
            if (ht == null || ht.Count <= 0)
            {
                Debug.Log("YijieLoginCallback: result JSON error");
                OnForceUserLogout("登录失败");
                return;
            }
            string res = Convert.ToString(ht["result"]);
            if (res == null)
            {
                Debug.Log("YijieLoginCallback: result JSON does not contain \"result\" key");
                OnForceUserLogout("登录失败");
                return;
            }
            // A logout the player started from the in-game button is consumed silently and the
            // flag is reset; any other logout is reported to Lua.
            if (res == LoginResult_Logout)
            {
                if(!isLogoutByButtonInGame) {
                    OnForceUserLogout("用户登出账号");
                }
                isLogoutByButtonInGame = false;
                return;
            }
            else if (res == LoginResult_Login_Success)
            {
                Hashtable userInfo = (Hashtable) ht["userinfo"];
                if(userInfo == null || userInfo.Count <= 0)
                {
                    Debug.Log("YijieLoginCallback: result JSON does not contain \"userinfo\" key");
                    OnForceUserLogout("登录失败");
                    return;
                }
                string channelID = Convert.ToString(userInfo["channelid"]);
                string uid = Convert.ToString(userInfo["channeluserid"]);
                string token = Convert.ToString(userInfo["token"]);
                string productCode = Convert.ToString(userInfo["productcode"]);
                // All four userinfo fields must be non-empty before the remote check is even
                // tried.
                if(string.IsNullOrEmpty(channelID) || string.IsNullOrEmpty(uid) || string.IsNullOrEmpty(token) || string.IsNullOrEmpty(productCode))
                {
                    Debug.Log("YijieLoginCallback: userinfo JSON format error");
                    OnForceUserLogout("登录失败");
                    return;
                }
                // LoginCheck makes a blocking web request, so this callback does not return until
                // the server answers or the request fails.
                bool checkRes = LoginCheck(productCode, channelID, uid, token);
                if(!checkRes)
                {
                    Debug.Log("YijieLoginCallback: login check failed");
                    OnForceUserLogout("登录失败");
                    return;
                }
                // A different channel user id after a previous login is reported as an account
                // switch and does not enter the game. The first login clears stored user data and
                // then enters; a repeat login with the same id enters directly. Either way the id
                // is then remembered.
                if(lastLoginChannelUserId != string.Empty && lastLoginChannelUserId != uid)
                {
                    OnForceUserLogout("用户切换账号");
                }
                else
                {
                    if (lastLoginChannelUserId == string.Empty)
                    {
                        CallMethod("ClearUserData");
                    }
                    // Every channel login reaches Lua under platform type 13, with the channel
                    // user id as the account name.
                    int platformType = 13;     // 统一platformType
                    LuaEnterGame(platformType, /*accountName*/uid, /*token*/token, string.Empty);
                }
                lastLoginChannelUserId = uid;
                return;
            }
            else if (res == LoginResult_Login_Failed)
            {
                OnForceUserLogout("登录失败");
                return;
            }
            else
            {
                OnForceUserLogout("登录失败");
                return;
            }
        }

        /// <summary>
        /// Builds the check URL with app, sdk, uin and sess parameters, encoding only the user id
        /// and token with ToUrlEncode, and fetches it synchronously with WebClient. It returns true
        /// only when the body is exactly "0"; a WebException makes it return false.
        /// </summary>
        private bool LoginCheck(string productCode, string channelId, string channelUserId, string token)
        {
            // 组合URL字符串
            StringBuilder sb = new StringBuilder();
            sb.Append("http://sync.1sdk.cn/login/check.html");
            sb.Append("?app=");
            sb.Append(productCode);
            sb.Append("&sdk=");
            sb.Append(channelId);
            sb.Append("&uin=");
            sb.Append(ToUrlEncode(channelUserId));
            sb.Append("&sess=");
            sb.Append(ToUrlEncode(token));
            string url = sb.ToString();

            Debug.Log("LoginCheck app:" + productCode + " sdk:" + channelId);

            if (url == null)
            {
                return false;
            }

            byte[] bRet;
            using (WebClient wc = new WebClient())
            {
                try
                {
                    bRet = wc.DownloadData(url);
                }
                catch (WebException)
                {
                    return false;   // 网络错误或超时，校验失败
                }
            }
            string checkResult = Encoding.UTF8.GetString(bRet);
            Debug.Log("LoginCheck result:" + checkResult);

            if (checkResult == null || checkResult != "0")
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Encodes the UTF-8 bytes one at a time: ASCII letters and digits are kept and every other
        /// byte becomes '%' plus its lowercase hex value. For example, "a b" becomes "a%20b" and
        /// "é" (bytes C3 A9) becomes "%c3%a9".
        /// </summary>
        public static string ToUrlEncode(string strCode)
        {
            StringBuilder sb = new StringBuilder();
            byte[] byStr = System.Text.Encoding.UTF8.GetBytes(strCode);
            System.Text.RegularExpressions.Regex regKey = new System.Text.RegularExpressions.Regex("^[A-Za-z0-9]+$"); 

            for (int i = 0; i < byStr.Length; i++)
            { 
                string strBy = Convert.ToChar(byStr[i]).ToString();
                if (regKey.IsMatch(strBy))
                {
                    //是字母或者数字则不进行转换  
                    sb.Append(strBy);
                }
                else
                {
                    sb.Append("%" + Convert.ToString(byStr[i], 16));
                }
            }
            return sb.ToString();
        }

    }
}
