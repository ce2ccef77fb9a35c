/*
 * Holds the shared selection state of the coloring screen: the album dictionary, the chosen
 * texture info, history record, line draft and texture item, plus the watch-video popup, current
 * game panel and loading bar. It only stores and returns references. GlobalControl forwards its
 * calls here, so a value one caller sets is the value every other caller reads.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DigitalColoring
{
    public class GameFieldManager : BaseManager
    {
        private Dictionary<string, Album> dict_Album;
        private TextureInfo selectedTextureInfo;
        private HistoricalObject selectedHistoricalObject;
        private Texture2D selectedLineDraft;
        private BaseTextureItem selectedTextureItem;

        private WatchVideoPopup watchVideoPopup;
        private GamePanel curGamePanel;

        private LoadingItem item_Loading;


        public GameFieldManager(GlobalControl globalControl) : base(globalControl)
        {
            // This runs during GlobalControl.Awake, so the scene must already contain a GameObject
            // named GamePanelCanvas with a child named item_Loading. If either is missing, the
            // chained calls throw a NullReferenceException.
            item_Loading = GameObject.Find("GamePanelCanvas").transform.Find("item_Loading").GetComponent<LoadingItem>();
        }

        public override void Awake()
        {

        }

        public override void Start()
        {
        }

        public override void Update()
        {
        }

        /// <summary>
        /// Creates the dictionary on the first call and returns that same instance afterwards, so
        /// albums that the JSON parser adds to it are visible to every later caller.
        /// </summary>
        public Dictionary<string, Album> GetAlbumDict()
        {
            if (dict_Album == null)
            {
                dict_Album = new Dictionary<string, Album>();
            }
            return dict_Album;
        }

        public TextureInfo GetSelectedTextureInfo()
        {
            return selectedTextureInfo;
        }

        public void SetSelectedTextureInfo(TextureInfo textureInfo)
        {
            selectedTextureInfo = textureInfo;
        }

        public HistoricalObject GetSelectedHistoricalObject()
        {
            return selectedHistoricalObject;
        }

        public void SetSelectedHistoricalObject(HistoricalObject historicalObject)
        {
            selectedHistoricalObject = historicalObject;
        }

        public Texture2D GetSelectedLineDraft()
        {
            return selectedLineDraft;
        }

        public void SetSelectedLineDraft(Texture2D selectedLineDraft)
        {
            this.selectedLineDraft = selectedLineDraft;
        }


        /// <summary>
        /// Resets only the texture info, history record and line draft. The selected texture item,
        /// popup, game panel and loading bar keep their references.
        /// </summary>
        public void GameFieldManagerClear()
        {
            selectedTextureInfo = null;
            selectedHistoricalObject = null;
            selectedLineDraft = null;
        }

        public BaseTextureItem GetselectedTextureItem()
        {
            return selectedTextureItem;
        }

        public void SetselectedTextureItem(BaseTextureItem textureItem)
        {
            selectedTextureItem = textureItem;
        }

        public WatchVideoPopup GetWatchVideoPopup()
        {
            return watchVideoPopup;
        }

        public void SetWatchVideoPopup(WatchVideoPopup watchVideoPopup)
        {
            this.watchVideoPopup = watchVideoPopup;
        }

        /// <summary>
        /// 获取读取条
        /// </summary>
        /// <returns></returns>
        public LoadingItem GetLoadingItem()
        {
            return item_Loading;
        }

        /// <summary>
        /// 设置当前正在使用的面板
        /// </summary>
        /// <param name="gamePanel"></param>
        public void SetGamePanel(GamePanel gamePanel)
        {
            curGamePanel = gamePanel;
        }

        /// <summary>
        /// 获取当前正在使用的面板
        /// </summary>
        /// <returns></returns>
        public GamePanel GetGamePanel()
        {
            return curGamePanel;
        }
    }
}
