/*
 * Loads or pre-downloads scenes through one hidden, persistent loader object created on first use.
 * Callers queue a request through a static method and keep the returned ILoadRequest to poll
 * progress and errors. Update starts the queued request only after the current one is done, so at
 * most one runs, and a newer queued request replaces an older one that has not started. A load can
 * fade to a full-screen colour, show an intermediate loader scene, fetch scenes marked external as
 * cached asset bundles, then load the scenes, with the first replacing the open scene and the rest
 * added to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Project
{
    public class SceneLoader : MonoBehaviour
    {
        /// <summary>
        /// One external scene bundle: its download URL and the version number used as its cache
        /// key.
        /// </summary>
        private struct BundleInfoRec { 
            public string url;
            public int version;
        }

        /// <summary> Таймаут при скачивании файлов. Если за это время файл под загрузку не начал скачиваться, то загрузка прерывается</summary>
        [SerializeField]
        private float downloadTimeOut = 10f;
        /// <summary>
        /// Error text given to the request when a download stalls longer than the timeout.
        /// </summary>
        [SerializeField]
        private string downloadTimeOutErrorText = "Download timout";

        [SerializeField]
        private float fadeTime = 0.4f;
		[SerializeField]
		private Color fadeColor = Color.black;

		/// <summary>
		/// Current fade colour; the fade coroutines animate its alpha and OnGUI draws with it.
		/// </summary>
		private Color m_color;
		/// <summary>
		/// Small texture filled with the fade colour and stretched over the whole screen while
		/// loading.
		/// </summary>
		private Texture2D m_texture;

		private static SceneLoader m_Instance = null;

		/// <summary>
		/// Request waiting to start, or null; each new Load or Download call overwrites it rather
		/// than queueing behind it.
		/// </summary>
		private SceneLoader.LoadScenesRequest _loadRequest;
        /// <summary>
        /// Request most recently started by Update; Awake puts a finished placeholder here so it is
        /// never null afterwards.
        /// </summary>
        private SceneLoader.LoadScenesRequest _currentRequest;
        private MGProjectBuildInfo _buildInfo;

        private static SceneLoader Instance
        {
            get {
                if (m_Instance == null)
                {
                    // AddComponent runs Awake at once, which stores the component in m_Instance
                    // and keeps it across scene loads.
                    m_Instance = new GameObject("#SceneLoader").AddComponent<SceneLoader>();
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// Request object shared by the loader coroutines, which drive it, and the caller, who sees
        /// it only through ILoadRequest.
        /// </summary>
        private class LoadScenesRequest : ILoadRequest
        {
            private string[] _scenes;
            private string _loaderSceneName;
            private string _title = string.Empty;
            private string _name;

            /// <summary>
            /// Index of the scene now loading; Progress adds it to the per-scene progress to give
            /// overall progress.
            /// </summary>
            private int _loadingSceneIndex;

            private float _progress;
            private bool _isDone;
            private string _errorText;

            private bool _downloadOnly;

            public LoadScenesRequest(string[] scenes, string loaderSceneName, string title, bool downloadOnly)
            {
                _scenes = scenes;
                _loaderSceneName = loaderSceneName;
                _downloadOnly = downloadOnly;
                _title = title;
                if (_title == null) {
                    _title = string.Empty;
                }
            }

            public string[] Scenes
            {
                get { return _scenes; }
            }

            public string LoaderSceneName
            {
                get { return _loaderSceneName; }
            }
            
            public string Name
            {
                get { return _name; }
            }


            public int LoadingSceneIndex
            {
                get
                {
                    return _loadingSceneIndex;
                }
                set
                {
                    _loadingSceneIndex = value;
                }
            }

            /// <summary>
            /// A non-empty errorText makes HasError true; progress within the current scene is set
            /// to 1.
            /// </summary>
            public void Done(string errorText = null)
            {
                _isDone = true;
                _errorText = errorText;
                _progress = 1f;
            }

            public bool DownloadOnly
            {
                get {
                    return _downloadOnly;
                }
            }

            public void UpdateProgress(float val)
            {
                _progress = val;
            }

            public string Title
            {
                get { return _title; }
            }

            #region ILoadRequest
            public float Progress
            {
                // Example: with 4 scenes, index 2 and scene progress 0.5 this gives (0.5 + 2) / 4
                // = 0.625.
                get { return (_progress + LoadingSceneIndex) / _scenes.Length; }
            }

            public bool IsDone
            {
                get { return _isDone; }
            }

            public bool HasError
            {
                get { return !string.IsNullOrEmpty(_errorText); }
            }

            public string ErrorText
            {
                get { return _errorText; }
            }
            #endregion
        }

        public static ILoadRequest CurrentRequest
        {
            get { return Instance._currentRequest; }
        }

		public static bool Loading {
			get {
                // Reads m_Instance rather than Instance, so checking it never creates the loader;
                // true while a request is queued or the current one is still running.
                return m_Instance != null && (m_Instance._loadRequest != null || !m_Instance._currentRequest.IsDone);
			}
		}

		private void Awake()
		{
			// The loader must outlive scene changes because its coroutines keep running while the
			// scenes they load replace the current ones.
			DontDestroyOnLoad (this);
			m_color = fadeColor;
			m_texture = new Texture2D (2, 2);
			m_texture.SetPixels (new Color[] { m_color, m_color, m_color, m_color });
			m_Instance = this;
            // Finished placeholder, so Update and Loading can read IsDone on the current request
            // before any real request exists.
            _currentRequest = new LoadScenesRequest(null, null, null, true);
			_currentRequest.Done ();
			_loadRequest = null;
		}

        private void Start()
        {
            // Caps the asset bundle cache at 300,000,000 bytes.
            Caching.maximumAvailableDiskSpace = 300000000;
            // Unity runs Start before the first Update, so the coroutines started from Update find
            // the build info set.
            _buildInfo = MGProjectBuildInfo.current;
        }


        private void Update()
		{
			// A queued request becomes current only once the current one is done; alpha is reset
			// so no earlier fade state shows.
			if (_loadRequest != null && _currentRequest.IsDone)
			{
				_currentRequest = _loadRequest;
				_loadRequest = null;
				m_color.a = 0f;
				// Download-only requests fill the bundle cache without loading any scene.
				if (_currentRequest.DownloadOnly)
				{
					StartCoroutine(internalDownload());
				}
				else
				{
					StartCoroutine(internalLoad());
				}
			}
		}

		/// <summary>
		/// Instance method behind the static load entry points; it only queues, and Update starts
		/// the work on a later frame.
		/// </summary>
		public ILoadRequest Load(string[] scenes, string loaderSceneName, string title)
		{
			LoadScenesRequest request = new LoadScenesRequest(scenes, loaderSceneName, title, false);
			_loadRequest = request;
			return request;
		}

        public ILoadRequest Download(string[] scenes)
        {
            LoadScenesRequest request = new LoadScenesRequest(scenes, null, null, true);
            _loadRequest = request;
            return request;
        }
        


		private void OnDestroy()
		{
			Destroy(m_texture);
			if (m_Instance == this)
			{
				m_Instance = null;
			}
		}

		private void OnGUI()
		{
			// Nothing is drawn when idle; while loading, the overlay is drawn above other GUI at
			// the current alpha, which may be zero.
			if (!Loading)
			{
				return;
			}
			GUI.color = m_color;
			GUI.depth = -1000;
			GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), m_texture, ScaleMode.StretchToFill, false);
		}

		private IEnumerator internalFadeIn()
		{
			float t = 0f;
			m_color.a = t;
			while (t < 1f)
			{
				// Alpha grows by deltaTime / fadeTime each frame; with fadeTime 0.4 at 60 fps the
				// fade takes about 24 frames.
				t = Mathf.Clamp01(t + Time.deltaTime / fadeTime);
				m_color.a = t;
				yield return null;
			}
		}

		private IEnumerator internalFadeOut()
		{
			float t = 1f;
			m_color.a = t;
			while (t > 0f)
			{
				t = Mathf.Clamp01(t - Time.deltaTime / fadeTime);
				m_color.a = t;
				yield return null;
			}
		}
		
		private IEnumerator internalLoadAdditiveScenes(string[] scenes)
		{
			// The loop runs over the passed array, but names are read from the current request,
			// whose first entries are exactly that array.
			for (int i = 0; i < scenes.Length; i++)
			{
                
				string sceneName = _currentRequest.Scenes[i];

                _currentRequest.LoadingSceneIndex = i;
                // The first scene replaces the open scenes and each later one is added to it.
                AsyncOperation additiveOp = i == 0 ? Application.LoadLevelAsync(sceneName) : Application.LoadLevelAdditiveAsync(sceneName);
				while (!additiveOp.isDone)
				{
                    _currentRequest.UpdateProgress(additiveOp.progress);
                    yield return null;
				}
			}
		}

		private IEnumerator internalDownload(){
            if (!Application.isEditor)
            {
                // In the editor no bundles are fetched; elsewhere only scenes marked external are,
                // and cached versions are skipped.
                BundleInfoRec[] bundles = getRequiredBundles(_currentRequest.Scenes);
                if (bundles.Length > 0)
                {
                    yield return StartCoroutine(internalDownloadBundles(bundles, null));
                }
            }
            yield return null;
            // A download error or timeout has already marked the request done with its error text,
            // so only a clean run is completed here.
            if (!_currentRequest.IsDone)
            {
                _currentRequest.Done();
            }
        }


        private IEnumerator internalLoad()
		{
			string[] scenes = _currentRequest.Scenes;
			// A null or empty scene list finishes the request at once with no error.
			if (scenes == null || scenes.Length == 0)
			{
				Debug.LogWarning("Try to load empty list if scenes");
				_currentRequest.Done();
				yield break;
			}

			m_color.a = 0f;

			// With a loader scene, the screen fades to the fade colour, the loader scene replaces
			// the current one, then the overlay fades out so the loader scene stays visible while
			// the real scenes load.
			if (!string.IsNullOrEmpty(_currentRequest.LoaderSceneName))
			{
				yield return StartCoroutine(internalFadeIn());

                yield return Application.LoadLevelAsync(_currentRequest.LoaderSceneName);

                yield return StartCoroutine(internalFadeOut());
			}
            List<AssetBundle> loadedBundles = new List<AssetBundle>();
            if (!Application.isEditor)
            {
                BundleInfoRec[] bundleInfos = getRequiredBundles(scenes);

                //load bundles
                if (bundleInfos.Length > 0)
                {
                    yield return StartCoroutine(internalDownloadBundles(bundleInfos, loadedBundles));
                    // During a load the request can only be done here after a download error or
                    // timeout, so bundles fetched so far are unloaded with their assets and
                    // loading stops.
                    if (_currentRequest.IsDone)
                    {
                        foreach (var bundle in loadedBundles)
                        {
                            bundle.Unload(true);
                        }
                        yield break;
                    }
                }
            }
			// Every scene except the last is loaded first, the first of them replacing the open
			// scene.
			if (scenes.Length > 1)
			{
				string[] additiveScenes = new string[scenes.Length-1];
				for (int i=0;i<scenes.Length-1;i++){
					additiveScenes[i] = scenes[i];
				}
				yield return StartCoroutine(internalLoadAdditiveScenes(additiveScenes));
			}

            _currentRequest.LoadingSceneIndex = scenes.Length - 1;
            // The last scene is added when others came before it and otherwise replaces the open
            // scene; activation is held back while progress stays below 0.9, where Unity pauses a
            // load that may not activate, and is then released.
            AsyncOperation op = scenes.Length > 1 ? Application.LoadLevelAdditiveAsync(scenes[scenes.Length - 1]) : Application.LoadLevelAsync(scenes[scenes.Length - 1]);
            op.allowSceneActivation = false;
            while (op.progress < 0.9f)
			{
                _currentRequest.UpdateProgress(op.progress);
                yield return null;
			}
			op.allowSceneActivation = true;
			while (!op.isDone)
			{
                _currentRequest.UpdateProgress(op.progress);
                yield return null;
			}
            

            // Unload(false) frees the bundle data but leaves assets already used by the loaded
            // scenes in place.
            foreach(var bundle in loadedBundles)
            {
                bundle.Unload(false);
            }
			// The fade-out starts at full alpha, so the overlay jumps to opaque and then fades
			// over fadeTime before the request is marked done.
			yield return StartCoroutine(internalFadeOut());
			_currentRequest.Done();
		}

        /// <summary>
        /// Makes a record for each scene marked external, versioned by BuildVersionCode so a new
        /// build code makes the cache fetch a fresh copy.
        /// </summary>
        private BundleInfoRec[] getRequiredBundles(string[] scenes)
        {
            
            List<BundleInfoRec> list = new List<BundleInfoRec>();
            foreach (var scene in scenes)
            {
                if (_buildInfo.SceneIsExternal(scene))
                {
                    BundleInfoRec rec = new BundleInfoRec();
                    rec.url = _buildInfo.GetExternalSceneUrl(scene);
                    rec.version = _buildInfo.BuildVersionCode;
                    list.Add(rec);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Fetches bundles one at a time, each taking an equal share of progress. With a null list
        /// (download only) cached bundles are skipped; with a list, each bundle is kept for the
        /// caller to unload.
        /// </summary>
        private IEnumerator internalDownloadBundles(BundleInfoRec[] bundleInfos, List<AssetBundle> bundles)
        {
            if (bundleInfos == null || bundleInfos.Length == 0)
            {
                yield break;
            }

            float totalProgress = 0;
            float timoutTimer = downloadTimeOut;
            // Example: 4 bundles give 0.25 each; bundle index 2 half downloaded reports 0.5 + 0.5
            // × 0.25 = 0.625.
            float partProgress = 1f / bundleInfos.Length;
            for (int i = 0; i < bundleInfos.Length; i++)
            {
                BundleInfoRec info = bundleInfos[i];

                totalProgress = i * partProgress;
                _currentRequest.UpdateProgress(totalProgress);

                if (bundles == null && Caching.IsVersionCached(info.url, info.version))
                {
                    continue;
                }

                Debug.Log("Start download [" + info.url + "]");

                WWW download = WWW.LoadFromCacheOrDownload(info.url, info.version);

                float prevProgress = download.progress;

                while (!download.isDone && string.IsNullOrEmpty(download.error))
                {
                    // The timer counts down only on frames where progress has not moved; any
                    // change restores the full downloadTimeOut.
                    if (Mathf.Approximately(prevProgress, download.progress) && timoutTimer > 0)
                    {
                        timoutTimer -= Time.deltaTime;
                        if (timoutTimer <= 0)
                        {
                            break;
                        }
                    }
                    else
                    {
                        timoutTimer = downloadTimeOut;
                        prevProgress = download.progress;
                    }

                    _currentRequest.UpdateProgress(totalProgress + download.progress * partProgress);

                    prevProgress = download.progress;
                    yield return null;
                }

                // A timeout or error ends the whole batch: the request is done with error text and
                // later bundles are not fetched.
                if (timoutTimer <= 0)
                {
                    Debug.LogError("Stop download  [" + info.url + "] by timeout.");
                    _currentRequest.Done(downloadTimeOutErrorText);
                    download.Dispose();
                    break;
                }

                if (!string.IsNullOrEmpty(download.error))
                {
                    Debug.LogError(download.error);
                    _currentRequest.Done(download.error);
                    download.Dispose();
                    break;
                }

                Debug.LogWarning("End download  [" + info.url + "].");

                if (bundles != null)
                {
                    bundles.Add(download.assetBundle);
                    download.Dispose();
                }
                else
                {
                    download.Dispose();
                }
            }
        }

        /// <summary>
        /// Each of these static wrappers puts a single scene in an array or passes null for loader
        /// scene and title, then queues it on the shared loader.
        /// </summary>
        public static ILoadRequest LoadScene(string sceneName)
        {
            return LoadScene(sceneName, null, null);
        }
        
        public static ILoadRequest LoadScenes(string[] scenes, string title)
        {
            return Instance.Load(scenes, null, title);
        }

		public static ILoadRequest LoadScene(string sceneName, string loaderSceneName, string title)
		{
            string[] scenes = new string[] { sceneName };
            return Instance.Load(scenes, loaderSceneName, title);
		}

        public static ILoadRequest LoadScenes(string[] scenes, string loaderSceneName, string title)
        {
            return Instance.Load(scenes, loaderSceneName, title);
        }

        public static ILoadRequest LoadScenes(string[] scenes)
        {
            return LoadScenes(scenes, null, null);
        }

        public static ILoadRequest DownloadScene(string sceneName)
        {
            string[] scenes = new string[] { sceneName };
            return DownloadScenes(scenes);
        }

        /// <summary>
        /// Check if scene is loaded from external bundle and is ready to load
        /// </summary>
        public static bool SceneIsReady(string sceneName){
            MGProjectBuildInfo buildInfo = MGProjectBuildInfo.current;
            // Scenes not marked external, and every scene in the editor, count as ready; an
            // external one is ready only once its bundle for the current BuildVersionCode is
            // cached.
            if (buildInfo.SceneIsExternal(sceneName)         //if scene is external
                && !Application.isEditor  
                )
            {
                return Caching.IsVersionCached(buildInfo.GetExternalSceneUrl(sceneName), buildInfo.BuildVersionCode);
            }

            return true;
        }

        /// <summary>
        /// Download scenes from external bundles
        /// </summary>
        public static ILoadRequest DownloadScenes(string[] scenes)
        {
            // Queues a download-only request; Update starts it once any current request is done.
            return Instance.Download(scenes);
        }
    }

}
