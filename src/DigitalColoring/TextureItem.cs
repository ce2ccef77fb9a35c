/*
 * Drives one tile of a coloring-picture picker, which can sit in either of two scroll views (Main
 * or All) but owns at most one pooled GameObject at a time. The tile is positioned with
 * SetTextureItemPosition; TextureItemShow then spawns the prefab under the matching parent and
 * starts a coroutine on GlobalControl. That coroutine loads the line draft, shows the lock badge,
 * then loads the coloring history, whose callbacks fill the progress bar and coloured overlay. A
 * click routes to the completed panel, the watch-video popup or PlayGame, which loads picture data
 * in one of three formats and hands it to the static playGame or showCompletedPanel delegates.
 * TextureItemHide resets the load flags and returns the GameObject to the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace DigitalColoring
{
    /// <summary>
    /// texture子项
    /// </summary>
    public class TextureItem : BaseTextureItem
    {
        #region 公开对象

        #region Main
        /// <summary>
        /// 滚动视图的子项大小
        /// </summary>
        public const int main_Size = 400;
        /// <summary>
        /// 滚动视图的子项间距
        /// </summary>
        public const int main_Spacing = 30;
        /// <summary>
        /// 滚动视图的子项间距偏移量
        /// </summary>
        public const int main_Padding = 20;
        /// <summary>
        /// 滚动视图的父物体
        /// </summary>
        public readonly Transform main_Parent;
        /// <summary>
        /// 滚动视图的子项锚点
        /// </summary>
        public static readonly Vector2 main_anchors = new Vector2(0f, 0.5f);
        /// <summary>
        /// 滚动视图的子项坐标最小值
        /// </summary>
        public readonly float main_rectXMin;
        /// <summary>
        /// 滚动视图的子项坐标最大值
        /// </summary>
        public readonly float main_rectXMax;
        /// <summary>
        /// 滚动视图的子项坐标最小值
        /// </summary>
        public readonly float main_rectYMin;
        /// <summary>
        /// 滚动视图的子项坐标最大值
        /// </summary>
        public readonly float main_rectYMax;
        /// <summary>
        /// 滚动视图的子项坐标位置
        /// </summary>
        public Vector2 Main_AnchoredPosition { get; private set; }
        /// <summary>
        /// 滚动视图的子项世界坐标位置
        /// </summary>
        public Vector3 Main_LocalPosition { get; private set; }
        /// <summary>
        /// 滚动视图的子项是否已经生成
        /// </summary>
        private bool main_IsTextureItemShow;
        #endregion

        #region All
        /// <summary>
        /// 滚动视图的子项大小
        /// </summary>
        public const int all_Size = 500;
        /// <summary>
        /// 滚动视图的子项间距
        /// </summary>
        public const int all_Spacing = 20;
        /// <summary>
        /// 滚动视图的子项间距偏移量
        /// </summary>
        public const int all_Padding = 30;
        /// <summary>
        /// 滚动视图的父物体
        /// </summary>
        public readonly Transform all_Parent;
        /// <summary>
        /// 滚动视图的子项锚点
        /// </summary>
        public static readonly Vector2 all_anchors = new Vector2(0f, 1f);
        /// <summary>
        /// 滚动视图的子项坐标最小值
        /// </summary>
        public readonly float all_rectXMin;
        /// <summary>
        /// 滚动视图的子项坐标最大值
        /// </summary>
        public readonly float all_rectXMax;
        /// <summary>
        /// 滚动视图的子项坐标最小值
        /// </summary>
        public readonly float all_rectYMin;
        /// <summary>
        /// 滚动视图的子项坐标最大值
        /// </summary>
        public readonly float all_rectYMax;
        /// <summary>
        /// 滚动视图的子项坐标位置
        /// </summary>
        public Vector2 All_AnchoredPosition { get; private set; }
        /// <summary>
        /// 滚动视图的子项世界坐标位置
        /// </summary>
        public Vector3 All_LocalPosition { get; private set; }
        /// <summary>
        /// 滚动视图的子项是否已经生成
        /// </summary>
        private bool all_IsTextureItemShow;
        #endregion

        /// <summary>
        /// 系列文件夹名称
        /// </summary>
        public readonly string albumName;
        /// <summary>
        /// TextureInfo文件名
        /// </summary>
        public readonly string textureInfoName;
        /// <summary>
        /// 文件夹名称
        /// </summary>
        public readonly string textureInfoFolderName;
        /// <summary>
        /// 是否上锁
        /// </summary>
        public readonly bool isLock;
        /// <summary>
        /// 是否是新图片
        /// </summary>
        public readonly bool isNew;
        /// <summary>
        /// 是否是一键出图
        /// </summary>
        public readonly bool isShowNewImg;
        /// <summary>
        /// 是否PureVector图片
        /// </summary>
        public readonly bool isPureVector;
        /// <summary>
        /// 是否彩色图片(图片编辑器生成的彩色图)
        /// </summary>
        public readonly bool isColorful;
        /// <summary>
        /// 彩图点击事件返回
        /// </summary>
        public static Action<TextureInfo, HistoricalObject, Texture2D> playGame;
        /// <summary>
        /// 完成图点击事件返回
        /// </summary>
        public static Action<TextureInfo, HistoricalObject, Texture2D> showCompletedPanel;
        #endregion

        #region 私有对象
        /// <summary>
        /// 要塞入item的TextureInfo
        /// </summary>
        private TextureInfo textureInfo;
        /// <summary>
        /// 上色历史记录
        /// </summary>
        private HistoricalObject historicalObject;
        /// <summary>
        /// item绘图物体
        /// </summary>
        private GameObject textureItemGameObject;
        /// <summary>
        /// 线稿贴图是否已经拉取完毕
        /// </summary>
        private bool isLineDraftLoaded;
        /// <summary>
        /// 上过色的贴图是否已经拉取完毕
        /// </summary>
        private bool isHistoricalColoringLoaded;
        /// <summary>
        /// 彩图的图片是否已完成
        /// </summary>
        private bool isCompleted;
        /// <summary>
        /// item显示协成
        /// </summary>
        private Coroutine textureItemShowCoroutine;

        #endregion

        #region 方法
        /// <summary>
        /// Stores the picture identity and flags, decides whether the new badge shows, and fixes
        /// each view's tile bounds as half the tile size either side of centre.
        /// </summary>
        public TextureItem(string albumName, string textureInfoFolderName, string textureInfoName, bool islock, bool isNew, bool isPureVector, bool isColorful, Transform main_Parent, Transform all_Parent)
        {
            this.albumName = albumName;
            this.textureInfoFolderName = textureInfoFolderName;
            this.textureInfoName = textureInfoName;
            this.isLock = islock;
            this.isNew = isNew;
            this.isPureVector = isPureVector;
            this.isColorful = isColorful;
            // Only items flagged new can show the badge, and only after two date checks against
            // values held by GlobalControl.
            if (isNew)
            {
                DateTime firstLaunchDate = GlobalControl.Instance.GetApplicationFirstLaunchDate();
                DateTime textureItemGetDate = GlobalControl.Instance.GetTextureItemDate(this.textureInfoName);
                // TimeSpan.Days truncates toward zero, so any gap under a whole day, in either
                // direction, gives 0. An item dated on the first-launch day therefore never shows
                // the badge.
                TimeSpan firstToNowDays = firstLaunchDate - textureItemGetDate;
                if (firstToNowDays.Days == 0)
                {
                    this.isShowNewImg = false;
                }
                else
                {
                    // For other items the badge shows while under one whole day has passed since
                    // the item date. For example, 20 hours gives Days 0 and the badge shows; 30
                    // hours gives Days 1 and it does not.
                    TimeSpan itemToNowDays = DateTime.Now - textureItemGetDate;
                    if (itemToNowDays.Days < 1)
                    {
                        this.isShowNewImg = true;
                    }
                    else
                    {
                        this.isShowNewImg = false;
                    }
                }
            }
            else
            {
                this.isShowNewImg = false;
            }
            this.main_Parent = main_Parent;
            // Integer division on the constants: 400 / 2 gives bounds of -200 to 200 here, and 500
            // / 2 gives -250 to 250 for the All view below.
            this.main_rectXMin = -TextureItem.main_Size / 2;
            this.main_rectXMax = TextureItem.main_Size / 2;
            this.main_rectYMin = -TextureItem.main_Size / 2;
            this.main_rectYMax = TextureItem.main_Size / 2;

            this.all_Parent = all_Parent;
            this.all_rectXMin = -TextureItem.all_Size / 2;
            this.all_rectXMax = TextureItem.all_Size / 2;
            this.all_rectYMin = -TextureItem.all_Size / 2;
            this.all_rectYMax = TextureItem.all_Size / 2;
        }

        /// <summary>
        /// 设置TextureItem的Rect坐标和世界坐标
        /// </summary>
        /// <param name="main_AnchoredPosition"></param>
        /// <param name="main_LocalPosition"></param>
        /// <param name="all_AnchoredPosition"></param>
        /// <param name="all_LocalPosition"></param>
        public void SetTextureItemPosition(Vector2 main_AnchoredPosition, Vector3 main_LocalPosition, Vector2 all_AnchoredPosition, Vector3 all_LocalPosition)
        {
            this.Main_AnchoredPosition = main_AnchoredPosition;
            this.Main_LocalPosition = main_LocalPosition;
            this.All_AnchoredPosition = all_AnchoredPosition;
            this.All_LocalPosition = all_LocalPosition;
            // Hides only the Main instance, so a tile shown in Main is despawned and must be shown
            // again to take the new anchored position.
            this.TextureItemHide(SelectionPanelEnum.Main);
        }

        /// <summary>
        /// 开启该item的绘图
        /// </summary>
        public void TextureItemShow(SelectionPanelEnum panelEnum)
        {
            // Per-view guard: a second show request for a view that is already showing does
            // nothing.
            switch (panelEnum)
            {
                case SelectionPanelEnum.Main:
                    if (this.main_IsTextureItemShow)
                        return;
                    break;
                case SelectionPanelEnum.All:
                    if (this.all_IsTextureItemShow)
                        return;
                    break;
            }
            // Both views share one GameObject field, so while the tile is spawned in one view, a
            // show request for the other view returns here until it is hidden.
            if (this.textureItemGameObject != null)
                return;
            switch (panelEnum)
            {
                case SelectionPanelEnum.Main:
                    this.main_IsTextureItemShow = true;
                    // Main tiles are anchored at the parent's left-middle (0, 0.5) and All tiles
                    // at its top-left (0, 1), so each stored anchored position is measured from
                    // that point.
                    this.textureItemGameObject = GlobalControl.Instance.Spawn("SelectionPrefabs/item_Texture", main_Parent);
                    (this.textureItemGameObject.transform as RectTransform).sizeDelta = new Vector2(TextureItem.main_Size, TextureItem.main_Size);
                    (this.textureItemGameObject.transform as RectTransform).anchorMin = TextureItem.main_anchors;
                    (this.textureItemGameObject.transform as RectTransform).anchorMax = TextureItem.main_anchors;
                    (this.textureItemGameObject.transform as RectTransform).anchoredPosition = Main_AnchoredPosition;
                    break;
                case SelectionPanelEnum.All:
                    this.all_IsTextureItemShow = true;
                    this.textureItemGameObject = GlobalControl.Instance.Spawn("SelectionPrefabs/item_Texture", all_Parent);
                    (this.textureItemGameObject.transform as RectTransform).sizeDelta = new Vector2(TextureItem.all_Size, TextureItem.all_Size);
                    (this.textureItemGameObject.transform as RectTransform).anchorMin = TextureItem.all_anchors;
                    (this.textureItemGameObject.transform as RectTransform).anchorMax = TextureItem.all_anchors;
                    (this.textureItemGameObject.transform as RectTransform).anchoredPosition = All_AnchoredPosition;
                    break;
            }
            // Stops any earlier load coroutine before starting a new one, so two coroutines never
            // fill the same GameObject.
            if (this.textureItemShowCoroutine != null)
            {
                GlobalControl.Instance.StopCoroutine(this.textureItemShowCoroutine);
                this.textureItemShowCoroutine = null;
            }
            // The coroutine runs on GlobalControl, so it keeps running whether or not this tile
            // has a component of its own.
            this.textureItemShowCoroutine = GlobalControl.Instance.StartCoroutine(this.TextureItemShowIEnumerator());
        }
        /// <summary>
        /// 开启该item的绘图的协成
        /// </summary>
        /// <returns></returns>
        private IEnumerator TextureItemShowIEnumerator()
        {
            // Adds the click listener on every show; TextureItemHide removes all listeners before
            // the pooled object is reused, so listeners do not pile up.
            this.textureItemGameObject.GetComponent<Button>().onClick.AddListener(this.TextureItemClick);
            // The line draft is looked up under a local Album path first, with a server PNG as the
            // second source; both paths are built from the folder and picture names.
            string path_localTexture2d = $"Album/{this.textureInfoFolderName}/LineDraft/{this.textureInfoName}";
            string path_serverTexture2d = $"https://cdn.example/coloring/TextureInfoFolder_v4/{this.textureInfoFolderName}/LineDraft/{this.textureInfoName}.png";
            this.textureItemGameObject.transform.Find("rawImg_LineDraft").gameObject.SetActive(true);
            // Waits until the line draft load finishes. The callback drops the result if the tile
            // was hidden meanwhile (GameObject null) or a texture was already set.
            yield return GlobalControl.Instance.LoadLineDraftIEnumerator(path_localTexture2d, path_serverTexture2d, (error, texture2D) =>
            {
                if (!string.IsNullOrEmpty(error))
                {
                    Debug.LogError(error);
                    return;
                }
                if (this.textureItemGameObject == null)
                    return;
                if (this.isLineDraftLoaded)
                    return;
                this.textureItemGameObject.transform.Find("rawImg_LineDraft").GetComponent<RawImage>().texture = texture2D;
                this.isLineDraftLoaded = true;
            });
            // One extra frame passes before the lock check and the history load start.
            yield return null;
            // The lock badge shows only when the item is locked, is not in the saved unlocked
            // list, and the NoAds flag is off; TextureItemClick uses the same test.
            if (this.isLock && !AppData.UnlockedImages.Contains(this.textureInfoName) && !AppData.NoAds)
            {
                this.textureItemGameObject.transform.Find("LockButton").gameObject.SetActive(true);
            }
            // A history object kept from an earlier show lets the coroutine fetch just the
            // coloured texture and redraw the progress. Otherwise the history JSON is loaded
            // first, and its callback fetches the texture.
            if (this.historicalObject != null)
            {
                yield return GlobalControl.Instance.LoadHistoricalColoringIEnumerator(this.textureInfoName, this.LoadHistoricalColoringCallBack);
                yield return null;
                this.ShowColoringProgress();
            }
            else
            {          
                // LoadHistoricalObjectCallBack builds or parses the history, then triggers the
                // coloured-texture load itself.
                yield return GlobalControl.Instance.LoadHistoricalObjectIEnumerator(this.textureInfoName, this.LoadHistoricalObjectCallBack);
                yield return null;
            }
        }
        /// <summary>
        /// 该item的绘图结束
        /// </summary>
        public void TextureItemHide(SelectionPanelEnum panelEnum)
        {
            // Mirrors the show guards: hiding a view whose flag is not set does nothing, even if
            // the tile is spawned in the other view.
            switch (panelEnum)
            {
                case SelectionPanelEnum.Main:
                    if (!this.main_IsTextureItemShow)
                        return;
                    break;
                case SelectionPanelEnum.All:
                    if (!this.all_IsTextureItemShow)
                        return;
                    break;
            }
            if (this.textureItemGameObject == null)
                return;

            // Clearing the loaded flags makes the next show reload both textures, and blocks
            // clicks until it does.
            this.isLineDraftLoaded = false;
            this.isHistoricalColoringLoaded = false;
            this.textureItemGameObject.transform.Find("rawImg_LineDraft").GetComponent<RawImage>().texture = null;
            this.textureItemGameObject.transform.Find("rawImg_HistoricalColoring").GetComponent<RawImage>().texture = null;
            this.textureItemGameObject.transform.Find("LockButton").gameObject.SetActive(false);

            // Removes the listeners and clears the textures and lock badge before the object goes
            // back to the pool, so the next tile that reuses it starts from a blank state.
            this.textureItemGameObject.GetComponent<Button>().onClick.RemoveAllListeners();
            GlobalControl.Instance.UnSpawn(this.textureItemGameObject);
            this.textureItemGameObject = null;
            switch (panelEnum)
            {
                case SelectionPanelEnum.Main:
                    this.main_IsTextureItemShow = false;
                    break;
                case SelectionPanelEnum.All:
                    this.all_IsTextureItemShow = false;
                    break;
            }
        }
        /// <summary>
        /// 当线稿贴图拉取完毕的回调
        /// </summary>
        private void LoadLineDraftCallBack(string error, Texture2D texture2D)
        {
            // Same steps as the inline callback in TextureItemShowIEnumerator: log errors, skip
            // when hidden, and set the line draft only once per show.
            if (!string.IsNullOrEmpty(error))
            {
                Debug.LogError(error);
                return;
            }
            if (this.textureItemGameObject == null)
                return;
            if (this.isLineDraftLoaded)
                return;
            this.textureItemGameObject.transform.Find("rawImg_LineDraft").GetComponent<RawImage>().texture = texture2D;
            this.isLineDraftLoaded = true;
        }
        private void LoadWatchVideoPopupImageCallBack(string error, Texture2D texture2D)
        {
            if (!string.IsNullOrEmpty(error))
            {
                Debug.LogError(error);
                return;
            }
            if (this.textureItemGameObject == null)
                return;
            // Puts the line draft into the shared watch-video popup, but only while this tile is
            // still spawned.
            GlobalControl.Instance.GetWatchVideoPopup().image.texture = texture2D;
        }
        /// <summary>
        /// 当上色的贴图拉取完毕的回调
        /// </summary>
        private void LoadHistoricalObjectCallBack(string json)
        {
            // No saved history: a new history object is created from this item's names and flags.
            // It counts as loaded and not completed, so the tile can be clicked without a coloured
            // texture.
            if (string.IsNullOrEmpty(json))
            {
                this.historicalObject = new HistoricalObject(this.albumName, this.textureInfoName, this.textureInfoFolderName, this.isPureVector, this.isColorful);
                this.isHistoricalColoringLoaded = true;
                this.isCompleted = false;
                this.ShowColoringProgress();
            }
            else
            {
                // Flags stored in saved history are overwritten by this item's current flags
                // whenever the two differ.
                this.historicalObject = GlobalControl.Instance.ParseHistoricalObject(json);
                if (this.historicalObject.IsPureVector != this.isPureVector)
                {
                    this.historicalObject.SetIsPureVector(this.isPureVector);
                }
                if (this.historicalObject.IsColorful != this.isColorful)
                {
                    this.historicalObject.SetIsColorful(this.isColorful);
                }
                // Completion is an exact string match, so only "100%" marks the picture complete;
                // for example, "99%" or "100.0%" do not.
                this.isCompleted = this.historicalObject.ColoringProgress.Equals("100%");
                this.ShowColoringProgress();
                // The coloured texture is requested after the progress is drawn; its callback sets
                // isHistoricalColoringLoaded, which TextureItemClick requires.
                GlobalControl.Instance.LoadHistoricalColoring(this.textureInfoName, this.LoadHistoricalColoringCallBack);
            }

        }
        /// <summary>
        /// 当上色的贴图拉取完毕的回调
        /// </summary>
        private void LoadHistoricalColoringCallBack(Texture2D texture2D)
        {
            if (this.textureItemGameObject == null)
                return;
            if (this.isHistoricalColoringLoaded)
                return;
            // Operator precedence reads this as (!isPureVector && !isColorful) || texture2D ==
            // null. The line draft stays visible over plain pictures, and for pure-vector or
            // colourful ones only when no coloured texture came back.
            this.textureItemGameObject.transform.Find("rawImg_LineDraft").gameObject.SetActive(!this.isPureVector && !this.isColorful || texture2D == null);
            this.textureItemGameObject.transform.Find("rawImg_HistoricalColoring").GetComponent<RawImage>().texture = texture2D;
            this.isHistoricalColoringLoaded = true;
        }
        /// <summary>
        /// 展示上色进度
        /// </summary>
        private void ShowColoringProgress()
        {
            if (this.textureItemGameObject == null)
                return;
            // An empty progress string hides the whole progress group and gives a fill of 0.
            // Otherwise the "%" is stripped and scaled, so "45%" becomes 45 * 0.01 = 0.45 fill.
            this.textureItemGameObject.transform.Find("img_ColoringProgressBg").gameObject.SetActive(!string.IsNullOrEmpty(this.historicalObject.ColoringProgress));
            this.textureItemGameObject.transform.Find("img_ColoringProgressBg/text_ColoringProgress").GetComponent<Text>().text = this.historicalObject.ColoringProgress;
            this.textureItemGameObject.transform.Find("img_ColoringProgressBg/img_ColoringProgress").GetComponent<Image>().fillAmount = !string.IsNullOrEmpty(this.historicalObject.ColoringProgress) ? float.Parse(this.historicalObject.ColoringProgress.Replace("%", string.Empty)) * 0.01f : 0;
            // The completed mark follows isCompleted, which is set only in
            // LoadHistoricalObjectCallBack and ClearHistoricalObject.
            this.textureItemGameObject.transform.Find("img_ColoringProgressBg/img_Completed").gameObject.SetActive(this.isCompleted);
        }
        /// <summary>
        /// 清理上色历史记录
        /// </summary>
        public void ClearHistoricalObject()
        {
            // Drops the history and the shown coloured texture, and asks any cached TextureInfo to
            // clear its coloured state. Because isHistoricalColoringLoaded becomes false, clicks
            // stay ignored until the history is loaded again.
            this.historicalObject = null;
            if (this.textureItemGameObject != null)
                this.textureItemGameObject.transform.Find("rawImg_HistoricalColoring").GetComponent<RawImage>().texture = null;
            if (this.textureInfo != null)
            {
                this.textureInfo.ClearHistoricalColored();
            }
            this.isHistoricalColoringLoaded = false;
            this.isCompleted = false;
        }
        /// <summary>
        /// 贴图被点击
        /// </summary>
        private void TextureItemClick()
        {
            // Ignores clicks until the line draft, the history object and the coloured texture
            // have all loaded; every branch below needs them.
            if (!this.isLineDraftLoaded || this.historicalObject == null || !isHistoricalColoringLoaded)
                return;
            // Completed pictures open the completed panel even when the item is locked.
            if (this.isCompleted)
            {
                this.ShowCompletedPanel();
            }
            else if (this.isLock && !AppData.UnlockedImages.Contains(this.textureInfoName) && !AppData.NoAds)
            {
                //显示观看视频
                GlobalControl.Instance.SetselectedTextureItem(this);
                string path_localLineDraft = $"Album/{this.textureInfoFolderName}/LineDraft/{this.textureInfoName}";
                string path_serverLineDraft = $"https://cdn.example/coloring/TextureInfoFolder_v4/{this.textureInfoFolderName}/LineDraft/{this.textureInfoName}.png";
                // Registers this tile as the selected item with GlobalControl, loads the line
                // draft again into the popup image, and plays the popup's show animation.
                GlobalControl.Instance.LoadLineDraft(path_localLineDraft, path_serverLineDraft, LoadWatchVideoPopupImageCallBack);

                GlobalControl.Instance.GetWatchVideoPopup().animator.Play("WatchVedioPopup_show");
                GlobalControl.Instance.GetWatchVideoPopup().isShowing = true;

            }
            else
            {
                // PlayGame repeats the click guard, because FakeUnlock reaches it without going
                // through this method.
                this.PlayGame();
            }
        }
        /// <summary>
        /// 显示最终的效果
        /// </summary>
        private void ShowCompletedPanel()
        {
            // A TextureInfo cached by an earlier load is reused at once. Otherwise it is loaded in
            // one of three formats, chosen by the pure-vector and colourful flags.
            if (this.textureInfo != null)
            {
                TextureItem.showCompletedPanel(this.textureInfo, this.historicalObject, (Texture2D)this.textureItemGameObject.transform.Find("rawImg_LineDraft").GetComponent<RawImage>().texture);
                // Once the history has been handed to the delegate it is dropped here, so the next
                // click is ignored until TextureItemShow reloads it.
                this.historicalObject = null;
            }
            else
            {
                if (!this.isPureVector)
                {
                    if (!isColorful)
                    {
                        // Plain pictures load a JSON archive, local path first and server zip
                        // second, then parse it into a TextureInfo.
                        string path_localZipPath = $"Album/{this.textureInfoFolderName}/Json/{this.textureInfoName}";
                        string path_serverZipPath = $"https://cdn.example/coloring/TextureInfoFolder_v4/{this.textureInfoFolderName}/Json/{this.textureInfoName}.zip";
                        GlobalControl.Instance.LoadTextureInfo(path_localZipPath, path_serverZipPath, (error, textureinfoJson) =>
                        {
                            if (!string.IsNullOrEmpty(error))
                            {
                                Debug.LogError(error);
                                return;
                            }
                            if (this.textureItemGameObject == null)
                                return;
                            this.textureInfo = GlobalControl.Instance.ParseTextureInfo(textureinfoJson);
                            TextureItem.showCompletedPanel(this.textureInfo, this.historicalObject, (Texture2D)this.textureItemGameObject.transform.Find("rawImg_LineDraft").GetComponent<RawImage>().texture);
                            this.historicalObject = null;
                        });
                    }
                    else
                    {
                        // Colourful pictures come only from the server: the JSON zip plus a
                        // recolor PNG that is attached to the parsed TextureInfo.
                        string path_serverZipPath = $"https://cdn.example/coloring/TextureInfoFolder_v4/{this.textureInfoFolderName}/Json/{this.textureInfoName}.zip";
                        string path_serverColorfulPng = $"https://cdn.example/coloring/TextureInfoFolder_v4/{this.textureInfoFolderName}/Recolor/{this.textureInfoName}.png";
                        GlobalControl.Instance.LoadColorfulTextureInfo(path_serverZipPath, path_serverColorfulPng, (error, json, colorfulPng) =>
                        {
                            if (!string.IsNullOrEmpty(error))
                            {
                                Debug.LogError(error);
                                return;
                            }
                            if (this.textureItemGameObject == null)
                                return;
                            // Each callback caches the TextureInfo on this item, so later opens
                            // skip the download.
                            this.textureInfo = GlobalControl.Instance.ParseTextureInfo(json);
                            this.textureInfo.SetColorfulPng(colorfulPng);
                            this.textureInfo.SetIsColorful(true);
                            TextureItem.showCompletedPanel(this.textureInfo, this.historicalObject, (Texture2D)this.textureItemGameObject.transform.Find("rawImg_LineDraft").GetComponent<RawImage>().texture);
                            this.historicalObject = null;
                        });
                    }
                }
                else
                {
                    // Pure-vector pictures load the JSON zip, an SVG zip and a recolor PNG, and
                    // build the TextureInfo directly from all three.
                    string path_serverZipPath = $"https://cdn.example/coloring/TextureInfoFolder_v4/{this.textureInfoFolderName}/Json/{this.textureInfoName}.zip";
                    string path_serverSVGPath = $"https://cdn.example/coloring/TextureInfoFolder_v4/{this.textureInfoFolderName}/SVG/{this.textureInfoName}.zip";
                    string path_serverPurevectorPng = $"https://cdn.example/coloring/TextureInfoFolder_v4/{this.textureInfoFolderName}/Recolor/{this.textureInfoName}.png";
                    GlobalControl.Instance.LoadPureVectorTextureInfo(path_serverZipPath, path_serverSVGPath, path_serverPurevectorPng, (error, json, svgtext, recolorPng) =>
                    {
                        if (!string.IsNullOrEmpty(error))
                        {
                            Debug.LogError(error);
                            return;
                        }
                        if (this.textureItemGameObject == null)
                            return;
                        this.textureInfo = new TextureInfo(this.textureInfoName, json, svgtext, recolorPng, true);
                        TextureItem.showCompletedPanel(this.textureInfo, this.historicalObject, (Texture2D)this.textureItemGameObject.transform.Find("rawImg_LineDraft").GetComponent<RawImage>().texture);
                        this.historicalObject = null;
                    });
                }
            }
        }
        /// <summary>
        /// 开启游戏
        /// </summary>
        private void PlayGame()
        {
            if (!this.isLineDraftLoaded || this.historicalObject == null || !isHistoricalColoringLoaded)
                return;
            // The loading indicator is shown before any load. Each failure path below hides it
            // again, while success paths leave it to the playGame receiver.
            GlobalControl.Instance.GetLoadingItem().ShowLoading();
            // Chooses the format by the same rules and loaders as ShowCompletedPanel, but passes
            // the result to playGame.
            if (this.textureInfo != null)
            {
                TextureItem.playGame(this.textureInfo, this.historicalObject, (Texture2D)this.textureItemGameObject.transform.Find("rawImg_LineDraft").GetComponent<RawImage>().texture);
                // Drops the history after the handoff, as in ShowCompletedPanel.
                this.historicalObject = null;
            }
            else
            {
                if (!this.isPureVector)
                {
                    if (!isColorful)
                    {
                        string path_localZipPath = $"Album/{this.textureInfoFolderName}/Json/{this.textureInfoName}";
                        string path_serverZipPath = $"https://cdn.example/coloring/TextureInfoFolder_v4/{this.textureInfoFolderName}/Json/{this.textureInfoName}.zip";
                        GlobalControl.Instance.LoadTextureInfo(path_localZipPath, path_serverZipPath, (error, textureinfoJson) =>
                        {
                            if (!string.IsNullOrEmpty(error))
                            {
                                Debug.LogError(error);
                                // A failed load or a tile hidden during the download aborts the
                                // game start, so the loading indicator must be hidden here.
                                GlobalControl.Instance.GetLoadingItem().HideLoading();
                                return;
                            }
                            if (this.textureItemGameObject == null)
                            {
                                GlobalControl.Instance.GetLoadingItem().HideLoading();
                                return;
                            }
                            this.textureInfo = GlobalControl.Instance.ParseTextureInfo(textureinfoJson);
                            playGame(this.textureInfo, this.historicalObject, (Texture2D)this.textureItemGameObject.transform.Find("rawImg_LineDraft").GetComponent<RawImage>().texture);
                            this.historicalObject = null;
                        });
                    }
                    else
                    {
                        string path_serverZipPath = $"https://cdn.example/coloring/TextureInfoFolder_v4/{this.textureInfoFolderName}/Json/{this.textureInfoName}.zip";
                        string path_serverColorfulPng = $"https://cdn.example/coloring/TextureInfoFolder_v4/{this.textureInfoFolderName}/Recolor/{this.textureInfoName}.png";
                        GlobalControl.Instance.LoadColorfulTextureInfo(path_serverZipPath, path_serverColorfulPng, (error, json, colorfulPng) =>
                        {
                            if (!string.IsNullOrEmpty(error))
                            {
                                Debug.LogError(error);
                                GlobalControl.Instance.GetLoadingItem().HideLoading();
                                return;
                            }
                            if (this.textureItemGameObject == null)
                            {
                                GlobalControl.Instance.GetLoadingItem().HideLoading();
                                return;
                            }
                            this.textureInfo = GlobalControl.Instance.ParseTextureInfo(json);
                            this.textureInfo.SetColorfulPng(colorfulPng);
                            this.textureInfo.SetIsColorful(true);
                            Texture2D lineDraft = (Texture2D)this.textureItemGameObject.transform.Find("rawImg_LineDraft").GetComponent<RawImage>().texture;
                            playGame(this.textureInfo, this.historicalObject, lineDraft);
                            this.historicalObject = null;
                        });
                    }
                }
                else
                {
                    string path_serverZipPath = $"https://cdn.example/coloring/TextureInfoFolder_v4/{this.textureInfoFolderName}/Json/{this.textureInfoName}.zip";
                    string path_serverSVGPath = $"https://cdn.example/coloring/TextureInfoFolder_v4/{this.textureInfoFolderName}/SVG/{this.textureInfoName}.zip";
                    string path_serverPurevectorPng = $"https://cdn.example/coloring/TextureInfoFolder_v4/{this.textureInfoFolderName}/Recolor/{this.textureInfoName}.png";
                    GlobalControl.Instance.LoadPureVectorTextureInfo(path_serverZipPath, path_serverSVGPath, path_serverPurevectorPng, (error, json, svgtext, recolorPng) =>
                    {
                        if (!string.IsNullOrEmpty(error))
                        {
                            Debug.LogError(this.textureInfoName + "," + error);
                            GlobalControl.Instance.GetLoadingItem().HideLoading();
                            return;
                        }
                        if (this.textureItemGameObject == null)
                        {
                            GlobalControl.Instance.GetLoadingItem().HideLoading();
                            return;
                        }
                        // Pure-vector data is built straight from json, SVG text and recolor PNG
                        // rather than parsed by GlobalControl.
                        this.textureInfo = new TextureInfo(this.textureInfoName, json, svgtext, recolorPng, true);
                        playGame(this.textureInfo, this.historicalObject, (Texture2D)this.textureItemGameObject.transform.Find("rawImg_LineDraft").GetComponent<RawImage>().texture);
                        this.historicalObject = null;
                    });
                }
            }
        }
        /// <summary>
        /// 解锁
        /// </summary>
        public override void UnlockItem()
        {
            // Reads the unlocked list, appends this picture and assigns the list back, so the
            // AppData.UnlockedImages setter receives the change.
            List<string> unlockedImages = AppData.UnlockedImages;
            unlockedImages.Add(textureInfoName);
            // After this, the lock tests in the coroutine and in TextureItemClick pass for this
            // picture, so later clicks go to PlayGame.
            AppData.UnlockedImages = unlockedImages;
            textureItemGameObject.transform.Find("LockButton").gameObject.SetActive(false);
        }
        /// <summary>
        /// 假解锁
        /// </summary>
        public override void FakeUnlock()
        {
            // Starts the game without adding the picture to the unlocked list, and only while the
            // tile is spawned.
            if (textureItemGameObject == null)
                return;
            PlayGame();
        }
        #endregion
    }
}
