/*
 * Acts as the scene's single entry point. On Awake it builds each manager, passing itself in, and
 * then exposes their features through forwarding methods grouped by manager, so other scripts call
 * GlobalControl.Instance rather than the managers. HistoricalManager and JsonParserManager run
 * their coroutines on this component, so those coroutines stop if its GameObject is destroyed. On
 * Start it fetches a server date and deletes the local cache folder when that date is later than
 * the one stored in player prefs. The unlock helpers read state held by the game field manager and
 * then act on the selected item and popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DigitalColoring
{
    public class GlobalControl : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake to the most recently awoken GlobalControl; the public setter also lets
        /// other code replace it.
        /// </summary>
        private static GlobalControl _instance;
        public static GlobalControl Instance { get => _instance; set => _instance = value; }

        // Manager
        private PoolManager poolManager;
        private JsonParserManager jsonParserManager;
        private GameFieldManager gameFieldManager;
        private HistoricalManager historicalManager;
        private ResourceLoaderManager resourceLoaderManager;
        private UIManager uIManager;
        private UMManger uMManger;
        private AudioManagerDigital audioManagerDigital;
        private AdsManager adsManager;
        private PlayerPrefsManager prefsManager;

        void Awake()
        {
            // 单例
            if (_instance != null)
            {
                // The newer GlobalControl wins: the earlier one's whole GameObject is destroyed,
                // and any coroutines it was running go with it.
                Destroy(_instance.gameObject);
            }
            _instance = this;

            // PoolManager
            poolManager = new PoolManager(this);
            // Each manager is constructed and its Awake is called immediately, one manager after
            // another. GameFieldManager's constructor looks up scene objects, so those objects
            // must exist when this Awake runs.
            poolManager.Awake();

            // JsonParserManager
            jsonParserManager = new JsonParserManager(this);
            jsonParserManager.Awake();

            // GameFieldManager
            gameFieldManager = new GameFieldManager(this);
            gameFieldManager.Awake();

            // historicalManager
            historicalManager = new HistoricalManager(this);
            historicalManager.Awake();

            // resourceLoaderManager
            resourceLoaderManager = new ResourceLoaderManager(this);
            resourceLoaderManager.Awake();

            //AudioManagerDigital
            audioManagerDigital = new AudioManagerDigital(this);
            audioManagerDigital.Awake();

            //prefsManager
            prefsManager = new PlayerPrefsManager(this);
            prefsManager.Awake();


            //UIManager
            uIManager = new UIManager(this);
            uIManager.Awake();

            uMManger = new UMManger(this);
            uMManger.Awake();
        }

        // Start is called before the first frame update
        void Start()
        {
            // Only the cache check runs here. This class never calls any manager's Start or
            // Update.
            StartCoroutine(ClearCache());
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// ClearCache
        /// </summary>
        /// <returns></returns>
        private IEnumerator ClearCache()
        {
            // The response body is read as a date string. If the request fails, the error is
            // logged and the cache is left alone.
            WWW www = new WWW("https://cdn.example/ClearCacheDate.txt");
            yield return www;
            if (www.error != null)
            {
                Debug.LogError(www.error);
                yield break;
            }
            // Example: a stored date two days before the server date gives TotalDays = -2, so the
            // cache is cleared. A stored date equal to or later than the server date gives 0 or
            // more, and nothing happens.
            try
            {
                //检查日期差值为负数则说明服务器中的LastClearCacheDate日期比本地日期更靠后，应该清除缓存
                if ((GetLastClearCacheDate() - System.DateTime.Parse(www.text)).TotalDays < 0)
                {
                    Debug.Log("清除缓存" + System.DateTime.Parse(www.text));
                    string cacheFullName = Application.persistentDataPath + "/Cache/";
                    // Deletes the Cache folder under persistentDataPath along with everything in
                    // it. If the folder is absent this throws; the catch logs the failure and the
                    // stored date is not updated, so the same comparison runs again on the next
                    // launch.
                    System.IO.Directory.Delete(cacheFullName, true);
                    // Storing the server's date makes the next launch compare against it, so the
                    // cache is cleared once for each newer server date.
                    SetLastClearCacheDate(System.DateTime.Parse(www.text));
                }
            }
            catch (System.Exception)
            {
                Debug.LogError("ClearCache fail.");
            }
            yield break;
        }

        #region PoolManager

        /// <summary>
        /// Pool forwards have no checks of their own; fullName is passed through as given, for
        /// example SelectionPrefabs/item_Texture in JsonParserManager.
        /// </summary>
        public GameObject Spawn(string fullName, Transform parent = null)
        {
            return poolManager.Spawn(fullName, parent);
        }

        public void UnSpawn(GameObject go)
        {
            poolManager.UnSpawn(go);
        }

        public void UnSpawnAll()
        {
            poolManager.UnSpawnAll();
        }

        public void UnSpawnAll(string fullName)
        {
            poolManager.UnSpawnAll(fullName);
        }
        #endregion

        #region JsonParserManager

        /// <summary>
        /// ParseAlbumData and ParseImagesData fill the dictionary or album they are given instead
        /// of returning a new one.
        /// </summary>
        public void ParseAlbumData(string json, Dictionary<string, Album> dict_Album)
        {
            jsonParserManager.ParseAlbumData(json, dict_Album);
        }

        public void ParseImagesData(string json, Album album)
        {
            jsonParserManager.ParseImagesData(json, album);
        }

        public TextureInfo ParseTextureInfo(string json)
        {
            return jsonParserManager.ParseTextureInfo(json);
        }

        public void ParseTextureInfoAsyn(string json, System.Action<TextureInfo> callBack)
        {
            jsonParserManager.ParseTextureInfoAsyn(json, callBack);
        }

        public HistoricalObject ParseHistoricalObject(string json)
        {
            return jsonParserManager.ParseHistoricalObject(json);
        }
        #endregion

        #region GameFieldManager
        public Dictionary<string, Album> GetAlbumDict()
        {
            return gameFieldManager.GetAlbumDict();
        }
        public TextureInfo GetSelectedTextureInfo()
        {
            return gameFieldManager.GetSelectedTextureInfo();
        }

        public void SetSelectedTextureInfo(TextureInfo textureInfo)
        {
            gameFieldManager.SetSelectedTextureInfo(textureInfo);
        }

        public HistoricalObject GetSelectedHistoricalObject()
        {
            return gameFieldManager.GetSelectedHistoricalObject();
        }

        public void SetSelectedHistoricalObject(HistoricalObject historicalObject)
        {
            gameFieldManager.SetSelectedHistoricalObject(historicalObject);
        }

        public Texture2D GetSelectedLineDraft()
        {
            return gameFieldManager.GetSelectedLineDraft();
        }

        public void SetSelectedLineDraft(Texture2D selectedLineDraft)
        {
            gameFieldManager.SetSelectedLineDraft(selectedLineDraft);
        }


        public void GameFieldManagerClear()
        {
            gameFieldManager.GameFieldManagerClear();
        }

        public BaseTextureItem GetselectedTextureItem()
        {
            return gameFieldManager.GetselectedTextureItem();
        }

        public void SetselectedTextureItem(BaseTextureItem textureItem)
        {
            gameFieldManager.SetselectedTextureItem(textureItem);
        }

        public WatchVideoPopup GetWatchVideoPopup()
        {
            return gameFieldManager.GetWatchVideoPopup();
        }

        public void SetWatchVideoPopup(WatchVideoPopup watchVideoPopup)
        {
            gameFieldManager.SetWatchVideoPopup(watchVideoPopup);
        }

        public LoadingItem GetLoadingItem()
        {
            return gameFieldManager.GetLoadingItem();
        }

        public void SetGamePanel(GamePanel gamePanel)
        {
            gameFieldManager.SetGamePanel(gamePanel);
        }

        public GamePanel GetGamePanel()
        {
            return gameFieldManager.GetGamePanel();
        }
        #endregion

        #region HistoricalManager
        /// <summary>
        /// History files are located by a name derived from textureInfoName, so saving, loading and
        /// deleting must all pass the same name string.
        /// </summary>
        public void SaveHistoricalObject(string textureInfoName, string json)
        {
            historicalManager.SaveHistoricalObject(textureInfoName, json);
        }

        public void LoadHistoricalObject(string textureInfoName, System.Action<string> callBack)
        {
            historicalManager.LoadHistoricalObject(textureInfoName, callBack);
        }

        /// <summary>
        /// Returns the enumerator without starting it, so the caller must run it, for example with
        /// StartCoroutine or by yielding it inside its own coroutine. LoadHistoricalObject, by
        /// contrast, starts the coroutine itself.
        /// </summary>
        public IEnumerator LoadHistoricalObjectIEnumerator(string textureInfoName, System.Action<string> callBack)
        {
            return historicalManager.LoadHistoricalObjectIEnumerator(textureInfoName, callBack);
        }

        public void LoadAlbumAllTextureItemHistoricalObject(string[] textureInfoNames, System.Action<Dictionary<string, string>> callBack)
        {
            historicalManager.LoadAlbumAllTextureItemHistoricalObject(textureInfoNames, callBack);
        }

        public void SaveHistoricalColoring(string textureInfoName, Texture2D texture2D)
        {
            historicalManager.SaveHistoricalColoring(textureInfoName, texture2D);
        }

        public void LoadHistoricalColoring(string textureInfoName, System.Action<Texture2D> callBack)
        {
            historicalManager.LoadHistoricalColoring(textureInfoName, callBack);
        }

        public IEnumerator LoadHistoricalColoringIEnumerator(string textureInfoName, System.Action<Texture2D> callBack)
        {
            return historicalManager.LoadHistoricalColoringIEnumerator(textureInfoName, callBack);
        }

        public void LoadAllHistorical(System.Action<List<HistoricalObject>> callBack)
        {
            historicalManager.LoadAllHistorical(callBack);
        }

        public void DeleteHistoricalObject(string textureInfoName)
        {
            historicalManager.DeleteHistoricalObject(textureInfoName);
        }
        #endregion

        #region ResourceLoaderManager
        public void LoadServerAlbumData(string path, System.Action<string, string> callBack)
        {
            resourceLoaderManager.LoadServerAlbumData(path, callBack);
        }

        public void LoadServerTextureItem(string path, Album album, System.Action<string, string, Album> callBack)
        {
            resourceLoaderManager.LoadServerTextureItem(path, album, callBack);
        }

        public void LoadTextureInfo(string path_local, string path_Server, System.Action<string, string> callBack)
        {
            resourceLoaderManager.LoadTextureInfo(path_local, path_Server, callBack);
        }

        public void LoadColorfulTextureInfo(string path_json, string path_colorful, System.Action<string, string, byte[]> callBack)
        {
            resourceLoaderManager.LoadColorfulTextureInfo(path_json, path_colorful, callBack);
        }

        public void LoadPureVectorTextureInfo(string path_json, string path_svg, string path_recolor, System.Action<string, string, string, byte[]> callBack)
        {
            resourceLoaderManager.LoadPureVectorTextureInfo(path_json, path_svg, path_recolor, callBack);
        }


        public void LoadLineDraft(string path_local, string path_Server, System.Action<string, Texture2D> callBack)
        {
            resourceLoaderManager.LoadLineDraft(path_local, path_Server, callBack);
        }

        /// <summary>
        /// Like the other IEnumerator variants, this hands back an enumerator that the caller must
        /// run itself.
        /// </summary>
        public IEnumerator LoadLineDraftIEnumerator(string path_local, string path_Server, System.Action<string, Texture2D> callBack)
        {
            return resourceLoaderManager.LoadLineDraftIEnumerator(path_local, path_Server, callBack);
        }

        #endregion
        #region UIManager

        public void PushPanel(PanelType panelType)
        {
            uIManager.PushPanel(panelType);
        }

        public void PopPanel()
        {
            uIManager.PopPanel();
        }
        #endregion


        #region AudioManager

        public void PlayBackgroundSound(string clipName)
        {
            audioManagerDigital.PlayBackgroundSound(clipName);
        }

        public void updateSound()
        {
            audioManagerDigital.updateSound();
        }



        #endregion


        #region 广告

        /// <summary>
        /// These ad methods call static methods on AdsManager directly.
        /// </summary>
        public void AddBannerAds()
        {
            AdsManager.InitBanner();
        }

        public void RemoveBannerAds()
        {
            AdsManager.DestroyAd();
        }

        public void InitIntAds()
        {
            AdsManager.InitIntl();
        }

        public void ShowInt()
        {
            AdsManager.SHowIntl("DigitalColoring");
        }

        #endregion

        #region PlayerPrefsManager

        /// <summary>
        /// The date getters forward to PlayerPrefsManager, which writes a default date the first
        /// time a key is missing, so even a read can change the stored prefs.
        /// </summary>
        public System.DateTime GetApplicationFirstLaunchDate()
        {
            return prefsManager.GetApplicationFirstLaunchDate();
        }

        public System.DateTime GetLastClearCacheDate()
        {
            return prefsManager.GetLastClearCacheDate();
        }

        public void SetLastClearCacheDate(System.DateTime dateTime)
        {
            prefsManager.SetLastClearCacheDate(dateTime);
        }

        public System.DateTime GetTextureItemDate(string textureInfoName)
        {
            return prefsManager.GetTextureItemDate(textureInfoName);
        }

        /// <summary>
        /// A selected texture item and a watch-video popup must have been set earlier through the
        /// setters above; if either is null this throws. The popup is closed before the item
        /// unlocks.
        /// </summary>
        public void UnlockItem()
        {
            BaseTextureItem textureItem = GetselectedTextureItem();

            WatchVideoPopup watchVideoPopup = GetWatchVideoPopup();
            watchVideoPopup.CloseButtonClick();

            textureItem.UnlockItem();
        }

        /// <summary>
        /// Follows the same order as UnlockItem but ends with the item's FakeUnlock.
        /// </summary>
        public void FakeUnlock()
        {
            BaseTextureItem textureItem = GetselectedTextureItem();

            WatchVideoPopup watchVideoPopup = GetWatchVideoPopup();
            watchVideoPopup.CloseButtonClick();

            textureItem.FakeUnlock();
        }

        /// <summary>
        /// SetGamePanel must have been called with a live panel first.
        /// </summary>
        public void AddPromptProps()
        {
            GetGamePanel().AddPromptProps();
        }
        #endregion

    }
}
