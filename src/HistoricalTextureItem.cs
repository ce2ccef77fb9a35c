/*
 * Shows one saved colouring from the history list as a thumbnail and opens it on click.
 * TextureItemShow spawns the item prefab at a fixed anchored position, starts loading the line
 * draft and the saved colouring, and shows progress and, for locked images, a lock button.
 * TextureItemHide clears the images and gives the prefab back. The two load callbacks set flags
 * that a click needs. The click then either starts the video unlock flow or loads the image data
 * by its type and raises historicalTextureItemClick. FakeUnlock replays the click with the lock
 * check bypassed.
 */
using UnityEngine;
using LitJson;
using UnityEngine.UI;
using DigitalColoring;

public class HistoricalTextureItem : BaseTextureItem
{
    /// <summary>
    /// Static and shared by every item. It is invoked with the image data, the history record and
    /// both thumbnail textures, so it must be assigned before any click completes.
    /// </summary>
    public static System.Action<TextureInfo, HistoricalObject, Texture2D, Texture2D> historicalTextureItemClick;
    /// <summary>
    /// Anchors at the parent's top-left corner (0, 1), so anchoredPosition is measured from there.
    /// </summary>
    public static readonly Vector2 anchors = new Vector2(0.0f, 1.0f);
    public const int size = 500;
    public const int spacing = 20;
    public const int padding = 30;
    public readonly Transform parent;
    public readonly Vector2 anchoredPosition;
    public readonly Vector3 localPosition;
    /// <summary>
    /// Edges relative to the item centre, half of size on each side: -250 and 250 for a size of
    /// 500.
    /// </summary>
    public readonly float rectXMin;
    public readonly float rectXMax;
    public readonly float rectYMin;
    public readonly float rectYMax;
    /// <summary>
    /// Cached after the first successful load, so later clicks raise the event at once without
    /// loading again.
    /// </summary>
    TextureInfo textureInfo;
    public HistoricalTextureItem(HistoricalObject historicalObject, Transform parent, Vector2 anchoredPosition, Vector3 localPosition)
    {
        this.historicalObject = historicalObject;
        this.parent = parent;
        this.anchoredPosition = anchoredPosition;
        this.localPosition = localPosition;

        rectXMin = -size / 2f;
        rectXMax = size / 2f;
        rectYMin = -size / 2f;
        rectYMax = size / 2f;
    }

    HistoricalObject historicalObject;
    GameObject textureItemGameObject;
    /// <summary>
    /// isTextureItemShow stops a second spawn. The two loaded flags gate the click and let each
    /// callback apply its texture only once per show. isFakeUnlock is true only while FakeUnlock
    /// runs.
    /// </summary>
    bool isTextureItemShow;
    bool isLineDraftLoaded;
    bool isHistoricalColoringLoaded;
    bool isFakeUnlock;
    public void TextureItemShow()
    {
        if (isTextureItemShow) return;
        isTextureItemShow = true;
        // Size, anchors and position are set again on every show from the stored values.
        textureItemGameObject = GlobalControl.Instance.Spawn("SelectionPrefabs/item_Texture", parent);
        (textureItemGameObject.transform as RectTransform).sizeDelta = new Vector2(size, size);
        (textureItemGameObject.transform as RectTransform).anchorMin = anchors;
        (textureItemGameObject.transform as RectTransform).anchorMax = anchors;
        (textureItemGameObject.transform as RectTransform).anchoredPosition = anchoredPosition;
        // The listener is added on every show. TextureItemHide removes all listeners before
        // UnSpawn, so one click does not fire twice.
        textureItemGameObject.GetComponent<Button>().onClick.AddListener(HistoricalTextureItemClick);

        // A local path and a remote address are both built from the folder and image name. The
        // callback may arrive after the item is hidden.
        string fileLocation = string.Format("Album/{0}/LineDraft/{1}", historicalObject.TextureInfoFolderName, historicalObject.TextureInfoName);
        string url = string.Format("https://assets.example/library/TextureInfoFolder_v4/{0}/LineDraft/{1}.png", historicalObject.TextureInfoFolderName, historicalObject.TextureInfoName);
        GlobalControl.Instance.LoadLineDraft(fileLocation, url, LoadLineDraftCallBack);

        // The lock button is turned on only when the album item is locked, its name is not in
        // UnlockedImages and NoAds is false. An unknown album or name shows no lock.
        if (GlobalControl.Instance.GetAlbumDict().ContainsKey(historicalObject.AlbumName))
        {
            var album = GlobalControl.Instance.GetAlbumDict()[historicalObject.AlbumName];
            if (album.Dict_TextureItem.ContainsKey(historicalObject.TextureInfoName))
            {
                var textureItem = album.Dict_TextureItem[historicalObject.TextureInfoName];
                if (textureItem.isLock && !AppData.UnlockedImages.Contains(textureItem.textureInfoName) && !AppData.NoAds)
                {
                    textureItemGameObject.transform.Find("LockButton").gameObject.SetActive(true);
                }
            }
        }
        GlobalControl.Instance.LoadHistoricalColoring(historicalObject.TextureInfoName, LoadHistoricalColoringCallBack);

        ShowColoringProgress();
    }

    public void TextureItemHide()
    {
        if (textureItemGameObject == null || !isTextureItemShow) return;
        // The flags are reset so the next show loads both textures again. Late callbacks find
        // textureItemGameObject null and stop.
        isLineDraftLoaded = false;
        isHistoricalColoringLoaded = false;
        Transform rawImgTransform = textureItemGameObject.transform.Find("rawImg_LineDraft");
        // Textures are cleared before the object is given back, so a reused object does not show
        // the old image.
        rawImgTransform.GetComponent<RawImage>().texture = null;
        rawImgTransform = textureItemGameObject.transform.Find("rawImg_HistoricalColoring");
        rawImgTransform.GetComponent<RawImage>().texture = null;
        textureItemGameObject.GetComponent<Button>().onClick.RemoveAllListeners();
        GlobalControl.Instance.UnSpawn(textureItemGameObject);
        textureItemGameObject = null;
        isTextureItemShow = false;
    }

    void LoadLineDraftCallBack(string error, Texture2D texture2D)
    {
        // On error the line draft stays unset and isLineDraftLoaded stays false, so clicks are
        // ignored until a later show loads it.
        if (!string.IsNullOrEmpty(error))
        {
            Debug.LogError(error);
            return;
        }
        if (textureItemGameObject == null || isLineDraftLoaded) return;
        Transform rawImgTransform = textureItemGameObject.transform.Find("rawImg_LineDraft");
        rawImgTransform.GetComponent<RawImage>().texture = texture2D;
        isLineDraftLoaded = true;
    }

    void LoadHistoricalColoringCallBack(Texture2D texture2D)
    {
        if (textureItemGameObject == null || isHistoricalColoringLoaded) return;
        var lineDraft = textureItemGameObject.transform.Find("rawImg_LineDraft");
        // The line draft stays visible for plain raster images, or when no saved colouring exists.
        // A pure vector or colourful image with a saved texture shows that texture alone.
        lineDraft.gameObject.SetActive((!historicalObject.IsPureVector && !historicalObject.IsColorful) || texture2D == null);
        Transform rawImgTransform = textureItemGameObject.transform.Find("rawImg_HistoricalColoring");
        rawImgTransform.GetComponent<RawImage>().texture = texture2D;
        isHistoricalColoringLoaded = true;
    }

    void ShowColoringProgress()
    {
        // ColoringProgress is a percent string. Empty hides the badge, "45%" fills the bar to
        // 0.45, and only exactly "100%" shows the completed mark.
        textureItemGameObject.transform.Find("img_ColoringProgressBg").gameObject.SetActive(!string.IsNullOrEmpty(historicalObject.ColoringProgress));
        textureItemGameObject.transform.Find("img_ColoringProgressBg/text_ColoringProgress").GetComponent<Text>().text = historicalObject.ColoringProgress;
        textureItemGameObject.transform.Find("img_ColoringProgressBg/img_ColoringProgress").GetComponent<Image>().fillAmount = !string.IsNullOrEmpty(historicalObject.ColoringProgress) ? float.Parse(historicalObject.ColoringProgress.Replace("%", string.Empty)) * 0.01f : 0f;
        textureItemGameObject.transform.Find("img_ColoringProgressBg/img_Completed").gameObject.SetActive("100%".Equals(historicalObject.ColoringProgress));
    }
    void HistoricalTextureItemClick()
    {
        // Clicks are ignored until both textures have been applied for this show.
        if (!isLineDraftLoaded || historicalObject == null || !isHistoricalColoringLoaded) return;
        if (GlobalControl.Instance.GetAlbumDict().ContainsKey(historicalObject.AlbumName))
        {
            var album = GlobalControl.Instance.GetAlbumDict()[historicalObject.AlbumName];
            if (album.Dict_TextureItem.ContainsKey(historicalObject.TextureInfoName))
            {
                var textureItem = album.Dict_TextureItem[historicalObject.TextureInfoName];
                // A locked image stops here: a video is preloaded, this item is registered as the
                // selected item and the watch video popup opens. isFakeUnlock lets FakeUnlock pass
                // this check.
                if (textureItem.isLock && !AppData.UnlockedImages.Contains(textureItem.textureInfoName) && !AppData.NoAds && !isFakeUnlock)
                {
                    AdsManager.LoadingVideo();
                    GlobalControl.Instance.SetselectedTextureItem(this);
                    GlobalControl.Instance.GetWatchVideoPopup().WatchVideo();
                    return;
                }
            }
        }

        // Both thumbnails are read at the click and passed on to the event.
        Texture2D lineDraftTex2D = (Texture2D)textureItemGameObject.transform.Find("rawImg_LineDraft").GetComponent<RawImage>().texture;
        Texture2D coloringTex2D = (Texture2D)textureItemGameObject.transform.Find("rawImg_HistoricalColoring").GetComponent<RawImage>().texture;

        if (textureInfo != null)
        {
            historicalTextureItemClick(textureInfo, historicalObject, lineDraftTex2D, coloringTex2D);
            return;
        }

        // The record's pure vector and colourful flags are overwritten from the album's item when
        // they differ, so the loading path below follows the album data.
        if (GlobalControl.Instance.GetAlbumDict().ContainsKey(historicalObject.AlbumName))
        {
            if (GlobalControl.Instance.GetAlbumDict()[historicalObject.AlbumName].Dict_TextureItem.ContainsKey(historicalObject.TextureInfoName))
            {
                if (GlobalControl.Instance.GetAlbumDict()[historicalObject.AlbumName].Dict_TextureItem[historicalObject.TextureInfoName].isPureVector != historicalObject.IsPureVector)
                {
                    historicalObject.SetIsPureVector(GlobalControl.Instance.GetAlbumDict()[historicalObject.AlbumName].Dict_TextureItem[historicalObject.TextureInfoName].isPureVector);
                }
            }
        }

        if (GlobalControl.Instance.GetAlbumDict().ContainsKey(historicalObject.AlbumName))
        {
            if (GlobalControl.Instance.GetAlbumDict()[historicalObject.AlbumName].Dict_TextureItem.ContainsKey(historicalObject.TextureInfoName))
            {
                if (GlobalControl.Instance.GetAlbumDict()[historicalObject.AlbumName].Dict_TextureItem[historicalObject.TextureInfoName].isColorful != historicalObject.IsColorful)
                {
                    historicalObject.SetIsColorful(GlobalControl.Instance.GetAlbumDict()[historicalObject.AlbumName].Dict_TextureItem[historicalObject.TextureInfoName].isColorful);
                }
            }
        }

        // There are three paths by image type. A plain raster image loads only the JSON. A
        // colourful image loads the JSON with the recolour PNG and marks the info colourful. A
        // pure vector image loads JSON, SVG text and recolour PNG into a new TextureInfo. On error
        // each path only logs, textureInfo stays null, and the next click tries again.
        if (!historicalObject.IsPureVector)
        {
            if (!historicalObject.IsColorful)
            {
                string fileLocation = string.Format("Album/{0}/Json/{1}", historicalObject.TextureInfoFolderName, historicalObject.TextureInfoName);
                string url = string.Format("https://assets.example/library/TextureInfoFolder_v4/{0}/Json/{1}.zip", historicalObject.TextureInfoFolderName, historicalObject.TextureInfoName);
                GlobalControl.Instance.LoadTextureInfo(fileLocation, url, (string error, string textureinfoJson) =>
                {
                    if (!string.IsNullOrEmpty(error))
                    {
                        Debug.LogError(error);
                        return;
                    }
                    textureInfo = GlobalControl.Instance.ParseTextureInfo(textureinfoJson);
                    // The textures read at the click are used, as the item may have been hidden
                    // in the meantime.
                    historicalTextureItemClick(textureInfo, historicalObject, lineDraftTex2D, coloringTex2D);
                });
            }
            else
            {
                string url = string.Format("https://assets.example/library/TextureInfoFolder_v4/{0}/Json/{1}.zip", historicalObject.TextureInfoFolderName, historicalObject.TextureInfoName);
                string url_colorful = string.Format("https://assets.example/library/TextureInfoFolder_v4/{0}/Recolor/{1}.png", historicalObject.TextureInfoFolderName, historicalObject.TextureInfoName);
                GlobalControl.Instance.LoadColorfulTextureInfo(url, url_colorful, (string error, string json, byte[] colorfulPng) =>
                {
                    if (!string.IsNullOrEmpty(error))
                    {
                        Debug.LogError(error);
                        return;
                    }
                    textureInfo = GlobalControl.Instance.ParseTextureInfo(json);
                    textureInfo.SetColorfulPng(colorfulPng);
                    textureInfo.SetIsColorful(true);
                    historicalTextureItemClick(textureInfo, historicalObject, lineDraftTex2D, coloringTex2D);
                });
            }
        }
        else
        {
            string url = string.Format("https://assets.example/library/TextureInfoFolder_v4/{0}/Json/{1}.zip", historicalObject.TextureInfoFolderName, historicalObject.TextureInfoName);
            string url_svg = string.Format("https://assets.example/library/TextureInfoFolder_v4/{0}/SVG/{1}.zip", historicalObject.TextureInfoFolderName, historicalObject.TextureInfoName);
            string url_pure = string.Format("https://assets.example/library/TextureInfoFolder_v4/{0}/Recolor/{1}.png", historicalObject.TextureInfoFolderName, historicalObject.TextureInfoName);
            GlobalControl.Instance.LoadPureVectorTextureInfo(url, url_svg, url_pure, (string error, string json, string svgtext, byte[] recolorPng) =>
            {
                if (!string.IsNullOrEmpty(error))
                {
                    Debug.LogError(error);
                    return;
                }
                // Built directly, not through ParseTextureInfo, with isPureVector true;
                // SetSVGGeometry is not called here.
                textureInfo = new TextureInfo(historicalObject.TextureInfoName, json, svgtext, recolorPng, true);
                historicalTextureItemClick(textureInfo, historicalObject, lineDraftTex2D, coloringTex2D);
            });
        }
    }

    /// <summary>
    /// Runs only while the item is shown. The name is added to UnlockedImages, the list is assigned
    /// back to AppData and the lock button is hidden. Nothing happens for an unknown album or name.
    /// </summary>
    public override void UnlockItem()
    {
        if (textureItemGameObject == null) return;
        if (GlobalControl.Instance.GetAlbumDict().ContainsKey(historicalObject.AlbumName))
        {
            var album = GlobalControl.Instance.GetAlbumDict()[historicalObject.AlbumName];
            if (album.Dict_TextureItem.ContainsKey(historicalObject.TextureInfoName))
            {
                var textureItem = album.Dict_TextureItem[historicalObject.TextureInfoName];
                var unlockedImages = AppData.UnlockedImages;
                unlockedImages.Add(textureItem.textureInfoName);
                AppData.UnlockedImages = unlockedImages;// 保存
                textureItemGameObject.transform.Find("LockButton").gameObject.SetActive(false);
            }
        }
    }

    public override void FakeUnlock()
    {
        if (textureItemGameObject == null) return;
        // The flag is up only around this call, so just this click skips the lock check, and the
        // name is not added to UnlockedImages. The load callbacks never read the flag, so clearing
        // it before they run does not change them.
        isFakeUnlock = true;
        HistoricalTextureItemClick();
        isFakeUnlock = false;
    }
}
