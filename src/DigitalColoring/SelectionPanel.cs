/*
 * Runs the picture-selection screen: a main view with album rows and a history tab, and an "all"
 * view that pages through albums one at a time. Start loads button art and the album catalogue,
 * first from bundled resources and then from a server, and builds album UI once per album. Album
 * contents are shown or hidden by where each sits in its viewport: albums on scroll drags, history
 * items every frame. Four flags gate that work. Picking a picture stores it in global control and
 * pushes the game or completed panel, while a coroutine unloads unused assets every five seconds.
 */
#pragma warning disable 414

using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

namespace DigitalColoring
{
    public class SelectionPanel : BasePanel
    {
        /// <summary>
        /// Main view root, holding the album rows, the history scroll, the tab buttons and the
        /// popup for a selected history entry.
        /// </summary>
        private Transform panel_Main;
        private VHScrollRect panel_Main_Scroll_AlbumParent;
        /// <summary>
        /// While false, AlbumParentScrollDragEvent ignores drags from the Main parent scroll, so
        /// album rows stay hidden behind the history tab or the All view.
        /// </summary>
        private bool isPanelMainShow = false;
        private ScrollRect panel_Main_Scroll_HistoricalAlbum;
        /// <summary>
        /// Gates the per-frame visibility pass in HistoricalScrollDragEvent, so history items are
        /// only shown or hidden while the history tab is open.
        /// </summary>
        private bool isHistoricalAlbumShow = false;
        private Transform panel_Main_SelectedHistoricalPanel;
        /// <summary>
        /// The entry the history popup was opened for, set in HistoricalTextureItemClick. Continue,
        /// Share and Delete act on these three fields, and RecyclingResources clears them so the
        /// textures can be released.
        /// </summary>
        private TextureInfo selectedHistoricalTextureItem_TextureInfo;
        private HistoricalObject selectedHistoricalTextureItem_HistoricalObject;
        private Texture2D selectedHistoricalTextureItem_LineDraft;
        private Image MusicBtnImage1;
        private Image MusicBtnImage2;
        /// <summary>
        /// Label text colours for the active and inactive tab, swapped by ShowHistoricalAlbum and
        /// HideHistoricalAlbum.
        /// </summary>
        [SerializeField]
        private Color m_activeColor = Color.white;
        [SerializeField]
        private Color m_nonactiveColor = Color.white;

        private Transform panel_All;
        private VHScrollRect panel_All_Scroll_AlbumParent;
        private bool isPanelAllShow = false;
        private ScrollRect panel_All_Btn_Scroll;
        /// <summary>
        /// The slide-to-album button that currently shows its "on" sprite, and its album name. The
        /// next click uses both to switch that button back to its "off" sprite.
        /// </summary>
        private GameObject lastClickBtn_SlideToAlbumGameObject;
        private string lastClickBtn_AlbumName;

        /// <summary>
        /// Album dictionary shared with global control and keyed by album name. Bundled and server
        /// catalogue parsing both write into this same instance.
        /// </summary>
        private Dictionary<string, Album> dict_Album;
        /// <summary>
        /// Rebuilt as a new list by LoadHistoricalAlbum. It is null after RecyclingResources until
        /// LoadHistoricalAlbum runs again.
        /// </summary>
        private List<HistoricalTextureItem> list_HistoricalTextureItem;
        /// <summary>
        /// Keyed by each asset's btnName. Lookups use album names and the fixed keys "btn_Music",
        /// "btn_Album" and "btn_HistoricalAlbum", and a missing key throws KeyNotFoundException.
        /// </summary>
        private Dictionary<string, BtnImagesAsset> dict_BtnImagesAsset;

        /// <summary>
        /// Handle of the running unload loop, or null when none runs, so it can be stopped before a
        /// new one starts.
        /// </summary>
        private Coroutine UnloadUnusedAssetsCoroutine;

        /// <summary>
        /// Master gate for all show/hide passes. It is set true in OnEnter and OnResume, set false
        /// in OnPause and OnExit, and also held false while the history popup is open.
        /// </summary>
        private bool isUpdateAlbumShow = false;

        public SelectionPanel()
        {

        }

        /// <summary>
        /// Finds child objects by fixed paths and wires every button. Both album parent scrolls
        /// send drags to AlbumParentScrollDragEvent, tagged with which view they belong to.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            panel_Main = transform.Find("panel_Main");
            MusicBtnImage1 = transform.Find("MusicBtn").GetComponent<Image>();
            panel_Main_Scroll_AlbumParent = panel_Main.Find("scroll_AlbumParent").GetComponent<VHScrollRect>();
            panel_Main_Scroll_AlbumParent.SetAsParent(SelectionPanelEnum.Main, false);
            panel_Main_Scroll_AlbumParent.InjectScroll_ParentDragEvent(AlbumParentScrollDragEvent);
            panel_Main_Scroll_HistoricalAlbum = panel_Main.transform.Find("scroll_HistoricalAlbum").GetComponent<ScrollRect>();
            panel_Main.transform.Find("btn_Container/btn_Album").GetComponent<Button>().onClick.AddListener(HideHistoricalAlbum);
            panel_Main.transform.Find("btn_Container/btn_HistoricalAlbum").GetComponent<Button>().onClick.AddListener(ShowHistoricalAlbum);

            panel_Main.transform.Find("btn_Container/btn_PixelArt").GetComponent<Button>().onClick.AddListener(ButtonToPixelArt);

            transform.Find("MusicBtn").GetComponent<Button>().onClick.AddListener(MusicButtonClick);

            panel_Main_SelectedHistoricalPanel = panel_Main.Find("panel_SelectedHistorical");
            panel_Main_SelectedHistoricalPanel.Find("btn_Delete").GetComponent<Button>().onClick.AddListener(HistoricalObject_Delete);
            panel_Main_SelectedHistoricalPanel.Find("btn_Continue").GetComponent<Button>().onClick.AddListener(HistoricalObject_Continue);
            panel_Main_SelectedHistoricalPanel.Find("btn_Share").GetComponent<Button>().onClick.AddListener(HistoricalObject_Share);
            panel_Main_SelectedHistoricalPanel.Find("btn_Cancel").GetComponent<Button>().onClick.AddListener(HistoricalObject_Cancel);
            panel_All = transform.Find("panel_All");
            panel_All.Find("btn_GoBack").GetComponent<Button>().onClick.AddListener(GoPanelMain);
            panel_All_Btn_Scroll = panel_All.transform.Find("btn_Scroll").GetComponent<ScrollRect>();
            panel_All_Scroll_AlbumParent = panel_All.Find("scroll_AlbumParent").GetComponent<VHScrollRect>();
            panel_All_Scroll_AlbumParent.SetAsParent(SelectionPanelEnum.All, true);
            panel_All_Scroll_AlbumParent.InjectScroll_ParentDragEvent(AlbumParentScrollDragEvent);
            // Links the All view's album-button strip to its parent scroll.
            panel_All_Scroll_AlbumParent.SetBtn_Scroll(panel_All_Btn_Scroll);

            // These hooks are static, so every TextureItem and HistoricalTextureItem calls back
            // into whichever SelectionPanel assigned them last.
            TextureItem.playGame = PlayGame;
            TextureItem.showCompletedPanel = ShowCompletedPanel;
            HistoricalTextureItem.historicalTextureItemClick = HistoricalTextureItemClick;

            //注入视频弹窗组件
            GlobalControl.Instance.SetWatchVideoPopup(transform.Find("ad_window").GetComponent<WatchVideoPopup>());
        }
        public override void Start()
        {
            base.Start();
            // The overlay shown here is hidden only by the server callbacks: on a catalogue error,
            // or when any album's images answer arrives.
            globalControl.GetLoadingItem().ShowLoading();
            // Must run before LoadAlbumData, because InjectAlbumScroll reads album sprites and
            // labels from dict_BtnImagesAsset.
            LoadBtnImagesAsset();
            

            LoadAlbumData();

            // Shows the music button in its on or off state to match the saved sound setting. This
            // needs a "btn_Music" asset.
            if (AppData.SoundsEnabled)
            {
                MusicBtnImage1.sprite = dict_BtnImagesAsset["btn_Music"].sprite_on;
            }
            else
            {
                MusicBtnImage1.sprite = dict_BtnImagesAsset["btn_Music"].sprite_off;
            }
        }

        public override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// Runs the history visibility pass every frame, after Update. Album rows, by contrast, are
        /// only re-evaluated when their scroll reports a drag.
        /// </summary>
        public void LateUpdate()
        {
            HistoricalScrollDragEvent();
        }

        /// <summary>
        /// Resets the view flags to the main view with the album tab selected. It starts the unload
        /// loop and rebuilds the history grid from saved entries.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            StartUnloadUnusedAssets();
            isUpdateAlbumShow = true;
            isPanelMainShow = true;
            isHistoricalAlbumShow = false;
            isPanelAllShow = false;
            LoadHistoricalAlbum();
            globalControl.PlayBackgroundSound("AudioClip/bgm-3");
        }
        /// <summary>
        /// Stops the unload loop and freezes visibility updates, so no show/hide pass runs while
        /// another panel is on top.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
            StopUnloadUnusedAssets();
            isUpdateAlbumShow = false;
        }
        public override void OnResume()
        {
            base.OnResume();
            // The overlay is shown before the history reload and hidden at the end of this method.
            globalControl.GetLoadingItem().ShowLoading();
            StartUnloadUnusedAssets();
            isUpdateAlbumShow = true;
            LoadHistoricalAlbum();
            globalControl.PlayBackgroundSound("AudioClip/bgm-3");
            globalControl.GetLoadingItem().HideLoading();
        }
        public override void OnExit()
        {
            base.OnExit();
            StopUnloadUnusedAssets();
            isUpdateAlbumShow = false;
        }
        /// <summary>
        /// Hides every album in both views and every history item. It then drops the popup's
        /// texture references and selected fields, so the following UnloadUnusedAssets call can
        /// free them.
        /// </summary>
        public override void RecyclingResources()
        {
            base.RecyclingResources();
            foreach (Album album in dict_Album.Values)
            {
                album.AlbumHide(SelectionPanelEnum.Main);
                album.AlbumHide(SelectionPanelEnum.All);
            }
            foreach (HistoricalTextureItem historicalTextureItem in list_HistoricalTextureItem)
            {
                historicalTextureItem.TextureItemHide();
            }
            list_HistoricalTextureItem = null;

            selectedHistoricalTextureItem_TextureInfo = null;
            selectedHistoricalTextureItem_HistoricalObject = null;
            selectedHistoricalTextureItem_LineDraft = null;
            panel_Main_SelectedHistoricalPanel.Find("Picture/rawImg_LineDarft").GetComponent<RawImage>().texture = null;
            panel_Main_SelectedHistoricalPanel.Find("Picture/rwaImg_Coloring").GetComponent<RawImage>().texture = null;
            Resources.UnloadUnusedAssets();
        }
        /// <summary>
        /// Handles back in priority order: the video popup closes first, then the All view returns
        /// to Main. Only when neither applies does the app exit.
        /// </summary>
        public override void GoBack()
        {
            base.GoBack();
            if (GlobalControl.Instance.GetWatchVideoPopup().isShowing == true)
            {
                GlobalControl.Instance.GetWatchVideoPopup().CloseButtonClick();
                return;
            }
            if (isPanelAllShow == true)
            {
                GoPanelMain();
                return;
            }
            // Back is ignored while the panel is invisible or not taking input, or while the
            // loading overlay is active.
            if(canvasGroup.alpha==0||canvasGroup.blocksRaycasts==false||globalControl.GetLoadingItem().gameObject.activeSelf==true)
            {
                return;
            }

            // On Android it asks the current activity to run its DoExit method through the
            // UnityPlayer class. If that call throws, it ends the analytics page and quits
            // directly, as on other platforms.
            if (Application.platform == RuntimePlatform.Android)
            {
                try
                {
                    AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                    jo.Call("DoExit");
                }
                catch (Exception)
                {
                    Umeng.Analytics.PageEnd("DigitalColoringGame");
                    Application.Quit();
                }
            }
            else
            {
                Umeng.Analytics.PageEnd("DigitalColoringGame");
                Application.Quit();
            }
        }

        private void LoadBtnImagesAsset()
        {
            // A second asset with the same btnName would make Add throw ArgumentException.
            dict_BtnImagesAsset = new Dictionary<string, BtnImagesAsset>();
            BtnImagesAsset[] btnImagesAssetArray = Resources.LoadAll<BtnImagesAsset>("SelectionPrefabs/BtnImagesAsset");
            foreach (BtnImagesAsset btnImagesAsset in btnImagesAssetArray)
            {
                dict_BtnImagesAsset.Add(btnImagesAsset.btnName, btnImagesAsset);
            }
        }

        private void LoadAlbumData()
        {
            // Parses the bundled catalogue into the shared dictionary and builds album UI. It then
            // parses each album's bundled images file and finally requests the server catalogue,
            // whose callback continues the load.
            dict_Album = globalControl.GetAlbumDict();
            string albumData = Resources.Load<TextAsset>("Album/album_config").text;
            globalControl.ParseAlbumData(albumData, dict_Album);
            // UI is built here before any images are parsed. Albums that only the server adds get
            // their rows when InjectAlbumScroll runs again in the server callback.
            InjectAlbumScroll();

            foreach (Album album in dict_Album.Values)
            {
                TextAsset jsonAsset = Resources.Load<TextAsset>("Album/" + album.albumFolderName + "/images");
                // Albums without a bundled images file are skipped here; they can still get images
                // from the server in LoadServerTextureItemCallBack.
                if (jsonAsset == null)
                {
                    continue;
                }
                globalControl.ParseImagesData(jsonAsset.text, album);
            }

            //加载服务器上的专辑图片数据
            globalControl.LoadServerAlbumData("https://cdn.example/coloring/album_config.json", LoadServerAlbumDataCallBack);
        }

        private void LoadServerAlbumDataCallBack(string error,string albumData)
        {
            // On error the server catalogue is ignored, the loading overlay is hidden, and only the
            // built-in albums stay listed.
            if (string.IsNullOrEmpty(error)==false)
            {
                Debug.LogError(error);
                globalControl.GetLoadingItem().HideLoading();
                return;
            }
            // The server catalogue is merged into the same dictionary. Images are then requested
            // for every album in it, bundled ones included, each answer going to
            // LoadServerTextureItemCallBack.
            globalControl.ParseAlbumData(albumData, dict_Album);
            foreach (Album album in dict_Album.Values)
            {
                globalControl.LoadServerTextureItem(string.Format("https://cdn.example/coloring/TextureInfoFolder_v4/{0}/images.json", album.albumFolderName), album, LoadServerTextureItemCallBack);
            }
            // This second pass adds rows only for albums that have none yet, so bundled albums are
            // not duplicated.
            InjectAlbumScroll();
        }
        /// <summary>
        /// Parses one album's server images into that album. On error it logs, and either way it
        /// hides the loading overlay.
        /// </summary>
        private void LoadServerTextureItemCallBack(string error, string imagesData, Album album)
        {
            if (string.IsNullOrEmpty(error) == false)
            {
                Debug.LogError(error);
                globalControl.GetLoadingItem().HideLoading();
                return;
            }
            globalControl.ParseImagesData(imagesData, album);
            // The loading overlay is hidden after the first answer for any album, parsed or failed.
            globalControl.GetLoadingItem().HideLoading();
        }

        /// <summary>
        /// Decides for each album whether its contents should be shown, judged by where the album
        /// lies in the viewport of the view that was dragged. It returns at once when updates are
        /// frozen or that view is not the one shown.
        /// </summary>
        public void AlbumParentScrollDragEvent(SelectionPanelEnum panelEnum)
        {
            if (isUpdateAlbumShow == false)
            {
                return;
            }
            if (panelEnum == SelectionPanelEnum.Main && isPanelMainShow == false)
            {
                return;
            }
            if (panelEnum == SelectionPanelEnum.All && isPanelAllShow == false)
            {
                return;
            }
            foreach (Album album in dict_Album.Values)
            {
                // Placeholder values, overwritten by the switch for both enum cases.
                RectTransform scroll_AlbumChildren = new RectTransform();
                RectTransform viewPort = new RectTransform();
                bool isOnHorizontalSlide = false;
                Vector2 center = Vector2.zero;//布局中点相对于视口的局部坐标
                switch (panelEnum)
                {
                    case SelectionPanelEnum.Main:
                        // In Main the measured rect is the parent of the album's child scroll, the
                        // whole row item. In All it is the child scroll itself.
                        scroll_AlbumChildren = album.Main_Scroll_AlbumChildren.transform.parent as RectTransform;
                        viewPort = panel_Main_Scroll_AlbumParent.viewport;
                        isOnHorizontalSlide = panel_Main_Scroll_AlbumParent.horizontal;
                        break;
                    case SelectionPanelEnum.All:
                        scroll_AlbumChildren = album.All_Scroll_AlbumChildren.transform as RectTransform;
                        viewPort = panel_All_Scroll_AlbumParent.viewport;
                        isOnHorizontalSlide = panel_All_Scroll_AlbumParent.horizontal;
                        break;
                    default:
                        break;
                }
                // With a null camera the position is treated as a screen point; center receives it
                // in the viewport's local coordinates.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(viewPort, scroll_AlbumChildren.position, null, out center);
                // The test runs along whichever axis the parent scroll moves on.
                if (isOnHorizontalSlide == true)
                {
                    // The album is shown if either half-sum of its position and its rect's min or
                    // max edge lies inside the viewport. Example: center.x 300, rect.xMin −200,
                    // viewport from −500 to 500 gives (300 − 200) / 2 = 50, which is inside, so
                    // the album is shown.
                    if (((center.x + scroll_AlbumChildren.rect.xMin) / 2 >= viewPort.rect.xMin && (center.x + scroll_AlbumChildren.rect.xMin) / 2 <= viewPort.rect.xMax) || ((center.x + scroll_AlbumChildren.rect.xMax) / 2 >= viewPort.rect.xMin && (center.x + scroll_AlbumChildren.rect.xMax) / 2 <= viewPort.rect.xMax))
                    {
                        album.AlbumShow(panelEnum);
                    }
                    else
                    {
                        album.AlbumHide(panelEnum);
                    }
                }
                else
                {
                    if (((center.y + scroll_AlbumChildren.rect.yMin) / 2 >= viewPort.rect.yMin && (center.y + scroll_AlbumChildren.rect.yMin) / 2 <= viewPort.rect.yMax) || ((center.y + scroll_AlbumChildren.rect.yMax) / 2 >= viewPort.rect.yMin && (center.y + scroll_AlbumChildren.rect.yMax) / 2 <= viewPort.rect.yMax))
                    {
                        album.AlbumShow(panelEnum);
                    }
                    else
                    {
                        album.AlbumHide(panelEnum);
                    }
                }
            }
        }

        /// <summary>
        /// Builds UI only for albums without a Main row, so calling it again after the server merge
        /// adds only new albums. For each new album it spawns a row in the Main view, a page in the
        /// All view and a slide button.
        /// </summary>
        private void InjectAlbumScroll()
        {
            foreach (Album album in dict_Album.Values)
            {
                if (album.Main_Scroll_AlbumChildren != null)
                {
                    continue;
                }
                GameObject newBtn = globalControl.Spawn("SelectionPrefabs/item_AlbumObject", panel_Main_Scroll_AlbumParent.content);
                // Each album name needs a matching button-image asset, or this lookup throws.
                newBtn.transform.Find("img_AlbumName").GetComponent<Image>().sprite = dict_BtnImagesAsset[album.albumName].sprite_on;
                newBtn.transform.Find("img_AlbumName").GetComponentInChildren<Text>().text = dict_BtnImagesAsset[album.albumName].btnPrimaryKey;
                newBtn.transform.Find("img_AlbumName").GetComponentInChildren<TranslatableText>().Translate();
                // The lambda captures the foreach variable, which C# scopes per iteration, so each
                // row opens its own album.
                newBtn.transform.Find("btn_GotoPanelAll").GetComponent<Button>().onClick.AddListener(() =>
                {
                    GoPanelAll(album.albumName);
                });
                album.SetPanel_Main_Scroll_AlbumChildren(newBtn.transform.Find("scroll_Children").GetComponent<VHScrollRect>());
                album.Main_Scroll_AlbumChildren.SetAsChildren(SelectionPanelEnum.Main, panel_Main_Scroll_AlbumParent);
                album.Main_Scroll_AlbumChildren.InjectScroll_ChildrenDragEvent(album.AlbumChildrenScrollDragEvent);
                // Reached only for albums that just got a Main row; the All page and slide button
                // are still added only if the album has no All scroll.
                if (album.All_Scroll_AlbumChildren != null)
                {
                    continue;
                }
                GameObject newScroll = globalControl.Spawn("SelectionPrefabs/scroll_Children", panel_All_Scroll_AlbumParent.content);
                album.SetPanel_All_Scroll_AlbumChildren(newScroll.GetComponent<VHScrollRect>());
                album.All_Scroll_AlbumChildren.SetAsChildren(SelectionPanelEnum.All, panel_All_Scroll_AlbumParent);
                album.All_Scroll_AlbumChildren.InjectScroll_ChildrenDragEvent(album.AlbumChildrenScrollDragEvent);
                GameObject btnObj = globalControl.Spawn("SelectionPrefabs/btn_SlideToAlbum", panel_All_Btn_Scroll.content);
                btnObj.transform.GetComponent<Image>().sprite = dict_BtnImagesAsset[album.albumName].sprite_off;
                btnObj.transform.GetComponentInChildren<Text>().text = dict_BtnImagesAsset[album.albumName].btnPrimaryKey;
                btnObj.transform.GetComponentInChildren<TranslatableText>().Translate();
                // Turns the previously clicked slide button back to "off", marks this one "on" and
                // remembers it, then pages the All view to this album.
                btnObj.GetComponent<Button>().onClick.AddListener(() =>
                {
                    if (lastClickBtn_SlideToAlbumGameObject != null)
                    {
                        lastClickBtn_SlideToAlbumGameObject.GetComponent<Image>().sprite = dict_BtnImagesAsset[lastClickBtn_AlbumName].sprite_off;
                    }
                    btnObj.transform.GetComponent<Image>().sprite = dict_BtnImagesAsset[album.albumName].sprite_on;
                    lastClickBtn_SlideToAlbumGameObject = btnObj;
                    lastClickBtn_AlbumName = album.albumName;
                    panel_All_Scroll_AlbumParent.SlideToPage(album.All_Scroll_AlbumChildren, true);
                });
            }
        }

        /// <summary>
        /// Starts from an empty list that the callback fills. If the callback returns early, the
        /// list stays empty and the per-frame pass has nothing to iterate.
        /// </summary>
        private void LoadHistoricalAlbum()
        {
            list_HistoricalTextureItem = new List<HistoricalTextureItem>();
            globalControl.LoadAllHistorical(LoadHistoricalAlbumCallBack);
        }
        private void LoadHistoricalAlbumCallBack(List<HistoricalObject> historicalObjects)
        {
            // Does nothing while the panel is hidden or not taking input.
            if (canvasGroup.alpha==0|| canvasGroup.blocksRaycasts ==false)
            {
                return;
            }
            // With no saved entries, the placeholder is shown and no grid is built.
            if (historicalObjects.Count <= 0)
            {
                panel_Main_Scroll_HistoricalAlbum.transform.Find("noHistory").gameObject.SetActive(true);
                return;
            }
            else
            {
                panel_Main_Scroll_HistoricalAlbum.transform.Find("noHistory").gameObject.SetActive(false);
            }
            // Sorts newest first by comparing right to left. StorageTime is parsed with the
            // invariant culture, and an unparseable value throws FormatException.
            historicalObjects.Sort(
                delegate (HistoricalObject left,HistoricalObject right) {
                    return DateTime.Compare(DateTime.Parse(right.StorageTime, System.Globalization.CultureInfo.InvariantCulture),DateTime.Parse(left.StorageTime, System.Globalization.CultureInfo.InvariantCulture));
                }
                );
            int index = 0;
            foreach (HistoricalObject historicalObject in historicalObjects)
            {
                // Two-column grid with 520 units between cells. Example: index 3 gives column 1
                // and row 1, so the position is (800, −800).
                Vector2 texturePanelAnchoredPosition = new Vector2(280 + index % 2 * 520, -(280 + index / 2 * 520));
                // An item is spawned only to read the local position its anchors produce and is
                // returned to the pool at once. The HistoricalTextureItem keeps just these
                // positions and its parent.
                GameObject newTextureItem = globalControl.Spawn("SelectionPrefabs/item_Texture", panel_Main_Scroll_HistoricalAlbum.content);
                (newTextureItem.transform as RectTransform).anchorMin = HistoricalTextureItem.anchors;
                (newTextureItem.transform as RectTransform).anchorMax = HistoricalTextureItem.anchors;
                (newTextureItem.transform as RectTransform).anchoredPosition = texturePanelAnchoredPosition;
                Vector3 texturePanelLocalPosition = (newTextureItem.transform as RectTransform).localPosition;
                globalControl.UnSpawn(newTextureItem);
                HistoricalTextureItem historicalTextureItem = new HistoricalTextureItem(historicalObject, panel_Main_Scroll_HistoricalAlbum.content, texturePanelAnchoredPosition, texturePanelLocalPosition);
                list_HistoricalTextureItem.Add(historicalTextureItem);
                index++;
            }
            // Sets the content height from the row count. Example: 3 items give 2 rows, so the
            // height is 60 + 2 × size + 1 × spacing; 4 items give the same.
            panel_Main_Scroll_HistoricalAlbum.content.sizeDelta = new Vector2(panel_Main_Scroll_HistoricalAlbum.content.sizeDelta.x, index % 2 == 0 ? 60 + (index / 2) * HistoricalTextureItem.size + (index / 2 - 1) * HistoricalTextureItem.spacing : 60 + (index / 2 + 1) * HistoricalTextureItem.size + (index / 2 + 1 - 1) * HistoricalTextureItem.spacing);
            return;
        }

        /// <summary>
        /// Applies the same half-sum viewport test as for albums, vertically only. It uses each
        /// item's stored local position and rect extents instead of a live transform.
        /// </summary>
        private void HistoricalScrollDragEvent()
        {
            if (isUpdateAlbumShow == false)
            {
                return;
            }
            if (isHistoricalAlbumShow == false)
            {
                return;
            }
            foreach (HistoricalTextureItem historicalTextureItem in list_HistoricalTextureItem)
            {
                RectTransform viewPort = panel_Main_Scroll_HistoricalAlbum.viewport;
                Vector3 worldPosition = historicalTextureItem.parent.TransformPoint(historicalTextureItem.localPosition);
                Vector2 center = Vector2.zero;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(viewPort, worldPosition, null, out center);
                if ((center.y + historicalTextureItem.rectYMin) / 2 >= viewPort.rect.yMin && (center.y + historicalTextureItem.rectYMin) / 2 <= viewPort.rect.yMax || (center.y + historicalTextureItem.rectYMax) / 2 >= viewPort.rect.yMin && (center.y + historicalTextureItem.rectYMax) / 2 <= viewPort.rect.yMax)
                {
                    historicalTextureItem.TextureItemShow();
                }
                else
                {
                    historicalTextureItem.TextureItemHide();
                }
            }
        }

        /// <summary>
        /// Hides every album's contents in the All view before switching to Main, so those contents
        /// are not left shown off-screen.
        /// </summary>
        private void GoPanelMain()
        {
            foreach (Album album in dict_Album.Values)
            {
                album.AlbumHide(SelectionPanelEnum.All);
            }
            isPanelMainShow = true;
            isPanelAllShow = false;
            panel_Main.gameObject.SetActive(true);
            panel_All.gameObject.SetActive(false);
        }
        /// <summary>
        /// Hides every Main album's contents, switches views and pages the All scroll to the chosen
        /// album. The album name must be a key in dict_Album.
        /// </summary>
        private void GoPanelAll(string albumName)
        {
            foreach (Album album in dict_Album.Values)
            {
                album.AlbumHide(SelectionPanelEnum.Main);
            }
            isPanelMainShow = false;
            isPanelAllShow = true;
            panel_Main.gameObject.SetActive(false);
            panel_All.gameObject.SetActive(true);
            // Passes false here, while the slide-button handler passes true for the same call.
            panel_All_Scroll_AlbumParent.SlideToPage(dict_Album[albumName].All_Scroll_AlbumChildren, false);
        }
        /// <summary>
        /// Hides Main album contents because the history scroll covers them, then sets the history
        /// tab's sprite and text colour to active and the album tab's to inactive.
        /// </summary>
        private void ShowHistoricalAlbum()
        {
            foreach (Album album in dict_Album.Values)
            {
                album.AlbumHide(SelectionPanelEnum.Main);
            }
            isPanelMainShow = false;
            isHistoricalAlbumShow = true;
            panel_Main_Scroll_HistoricalAlbum.gameObject.SetActive(true);
            panel_Main.transform.Find("btn_Container/btn_Album").GetComponent<Image>().sprite = dict_BtnImagesAsset["btn_Album"].sprite_off;
            panel_Main.transform.Find("btn_Container/btn_Album").GetComponentInChildren<Text>().color = m_nonactiveColor;
            panel_Main.transform.Find("btn_Container/btn_HistoricalAlbum").GetComponent<Image>().sprite = dict_BtnImagesAsset["btn_HistoricalAlbum"].sprite_on;
            panel_Main.transform.Find("btn_Container/btn_HistoricalAlbum").GetComponentInChildren<Text>().color = m_activeColor;
        }
        /// <summary>
        /// Hides every history item so their contents are released, then restores the album tab as
        /// active.
        /// </summary>
        private void HideHistoricalAlbum()
        {
            foreach (HistoricalTextureItem historicalTextureItem in list_HistoricalTextureItem)
            {
                historicalTextureItem.TextureItemHide();
            }
            isPanelMainShow = true;
            isHistoricalAlbumShow = false;
            panel_Main_Scroll_HistoricalAlbum.gameObject.SetActive(false);
            panel_Main.transform.Find("btn_Container/btn_Album").GetComponent<Image>().sprite = dict_BtnImagesAsset["btn_Album"].sprite_on;
            panel_Main.transform.Find("btn_Container/btn_Album").GetComponentInChildren<Text>().color = m_activeColor;
            panel_Main.transform.Find("btn_Container/btn_HistoricalAlbum").GetComponent<Image>().sprite = dict_BtnImagesAsset["btn_HistoricalAlbum"].sprite_off;
            panel_Main.transform.Find("btn_Container/btn_HistoricalAlbum").GetComponentInChildren<Text>().color = m_nonactiveColor;
        }
        /// <summary>
        /// Flips the saved sound setting, updates the button sprite to match and asks global
        /// control to apply it.
        /// </summary>
        public void MusicButtonClick()
        {
            AppData.SoundsEnabled = !AppData.SoundsEnabled;
            if (AppData.SoundsEnabled)
            {
                MusicBtnImage1.sprite = dict_BtnImagesAsset["btn_Music"].sprite_on;
            }
            else
            {
                MusicBtnImage1.sprite = dict_BtnImagesAsset["btn_Music"].sprite_off;
            }
            globalControl.updateSound();
        }
        private void ButtonToPixelArt()
        {
            MainManager.Instance.ButtonToPixelArt();
        }

        /// <summary>
        /// Opens the popup for a history entry and freezes all visibility updates while it is open.
        /// Cancel and Delete turn them back on.
        /// </summary>
        private void HistoricalTextureItemClick(TextureInfo textureInfo, HistoricalObject historicalObject, Texture2D lineDraft, Texture2D coloring)
        {
            isUpdateAlbumShow = false;
            panel_Main_SelectedHistoricalPanel.gameObject.SetActive(true);
            selectedHistoricalTextureItem_TextureInfo = textureInfo;
            selectedHistoricalTextureItem_HistoricalObject = historicalObject;
            selectedHistoricalTextureItem_LineDraft = lineDraft;
            // The line-draft layer is shown only when the picture is neither pure vector nor
            // colorful.
            panel_Main_SelectedHistoricalPanel.Find("Picture/rawImg_LineDarft").gameObject.SetActive(!(textureInfo.IsPureVector || textureInfo.IsColorful));
            panel_Main_SelectedHistoricalPanel.Find("Picture/rawImg_LineDarft").GetComponent<RawImage>().texture = lineDraft;
            panel_Main_SelectedHistoricalPanel.Find("Picture/rwaImg_Coloring").GetComponent<RawImage>().texture = coloring;
            // Only an exact "100%" progress string counts as finished. Finished pictures offer
            // Share, all others offer Continue.
            if (historicalObject.ColoringProgress.Equals("100%"))
            {
                panel_Main_SelectedHistoricalPanel.Find("btn_Continue").gameObject.SetActive(false);
                panel_Main_SelectedHistoricalPanel.Find("btn_Share").gameObject.SetActive(true);
            }
            else
            {
                panel_Main_SelectedHistoricalPanel.Find("btn_Continue").gameObject.SetActive(true);
                panel_Main_SelectedHistoricalPanel.Find("btn_Share").gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Deletes the saved entry, hides and discards the current grid, and rebuilds it from what
        /// remains. It also clears the entry from the matching album texture item when that album
        /// and texture are loaded.
        /// </summary>
        private void HistoricalObject_Delete()
        {
            globalControl.DeleteHistoricalObject(selectedHistoricalTextureItem_HistoricalObject.TextureInfoName);
            foreach (HistoricalTextureItem historicalTextureItem in list_HistoricalTextureItem)
            {
                historicalTextureItem.TextureItemHide();
            }
            list_HistoricalTextureItem = null;
            LoadHistoricalAlbum();
            if (dict_Album.ContainsKey(selectedHistoricalTextureItem_HistoricalObject.AlbumName) && dict_Album[selectedHistoricalTextureItem_HistoricalObject.AlbumName].Dict_TextureItem.ContainsKey(selectedHistoricalTextureItem_HistoricalObject.TextureInfoName))
            {
                TextureItem textureItem = dict_Album[selectedHistoricalTextureItem_HistoricalObject.AlbumName].Dict_TextureItem[selectedHistoricalTextureItem_HistoricalObject.TextureInfoName];
                textureItem.ClearHistoricalObject();
            }
            panel_Main_SelectedHistoricalPanel.gameObject.SetActive(false);
            isUpdateAlbumShow = true;
        }
        /// <summary>
        /// Clears the album texture item's history entry when present, then starts the game for the
        /// selected entry. isUpdateAlbumShow stays false here; OnResume sets it back.
        /// </summary>
        private void HistoricalObject_Continue()
        {
            if (dict_Album.ContainsKey(selectedHistoricalTextureItem_HistoricalObject.AlbumName) && dict_Album[selectedHistoricalTextureItem_HistoricalObject.AlbumName].Dict_TextureItem.ContainsKey(selectedHistoricalTextureItem_HistoricalObject.TextureInfoName))
            {
                TextureItem textureItem = dict_Album[selectedHistoricalTextureItem_HistoricalObject.AlbumName].Dict_TextureItem[selectedHistoricalTextureItem_HistoricalObject.TextureInfoName];
                textureItem.ClearHistoricalObject();
            }
            panel_Main_SelectedHistoricalPanel.gameObject.SetActive(false);
            globalControl.GetLoadingItem().ShowLoading();
            PlayGame(selectedHistoricalTextureItem_TextureInfo, selectedHistoricalTextureItem_HistoricalObject, selectedHistoricalTextureItem_LineDraft);
        }
        private void HistoricalObject_Share()
        {
            panel_Main_SelectedHistoricalPanel.gameObject.SetActive(false);
            ShowCompletedPanel(selectedHistoricalTextureItem_TextureInfo, selectedHistoricalTextureItem_HistoricalObject, selectedHistoricalTextureItem_LineDraft);
        }
        private void HistoricalObject_Cancel()
        {
            panel_Main_SelectedHistoricalPanel.gameObject.SetActive(false);
            isUpdateAlbumShow = true;
        }
        /// <summary>
        /// Also reached from TextureItem.playGame. The three selection values are stored in global
        /// control before the game panel is pushed.
        /// </summary>
        private void PlayGame(TextureInfo textureInfo, HistoricalObject historicalObject, Texture2D lineDraft)
        {
            globalControl.SetSelectedTextureInfo(textureInfo);
            globalControl.SetSelectedHistoricalObject(historicalObject);
            globalControl.SetSelectedLineDraft(lineDraft);
            uIManager.PushPanel(PanelType.GamePanel);
        }

        /// <summary>
        /// Same as PlayGame, but pushes the completed panel. It is reached from
        /// TextureItem.showCompletedPanel and from Share.
        /// </summary>
        private void ShowCompletedPanel(TextureInfo textureInfo, HistoricalObject historicalObject, Texture2D lineDraft)
        {
            globalControl.SetSelectedTextureInfo(textureInfo);
            globalControl.SetSelectedHistoricalObject(historicalObject);
            globalControl.SetSelectedLineDraft(lineDraft);
            uIManager.PushPanel(PanelType.CompletedPanel);
        }

        /// <summary>
        /// Stops any running loop first, so at most one unload loop runs at a time.
        /// </summary>
        private void StartUnloadUnusedAssets()
        {
            StopUnloadUnusedAssets();
            UnloadUnusedAssetsCoroutine = StartCoroutine("UnloadUnusedAssetsIEnumerator");
        }
        private void StopUnloadUnusedAssets()
        {
            if (UnloadUnusedAssetsCoroutine == null)
            {
                return;
            }
            StopCoroutine(UnloadUnusedAssetsCoroutine);
            UnloadUnusedAssetsCoroutine = null;
        }
        /// <summary>
        /// Unloads unused assets immediately and then every 5 seconds. It ends only through
        /// StopUnloadUnusedAssets or when Unity stops the object's coroutines.
        /// </summary>
        private IEnumerator UnloadUnusedAssetsIEnumerator()
        {
            while (true)
            {
                Resources.UnloadUnusedAssets();
                yield return new WaitForSeconds(5.0f);
            }
        }
    }
}
