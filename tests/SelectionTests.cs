using System;
using System.IO;
using System.Linq;
using DigitalColoring;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SelectionTests : GameTest
{
    private const string Works = Selection + "/panel_Main/scroll_HistoricalAlbum";
    private const string Dialog = Selection + "/panel_Main/panel_SelectedHistorical";
    private const string RowOne = Rows + "/item_AlbumObject(Clone)[1]/scroll_Children";

    // J3: the three thumbnails in view spawn with their line drafts, the locked one with its badge; the drafts
    // are cached, so a launch without the server still shows them; dragged out of view, a thumbnail is pooled.
    [Fact]
    public void ThumbnailsInViewSpawnFromTheCacheAndPoolOutOfView()
    {
        Assert.Equal(3, ActiveChildren(RowOne + "/viewport/content"));
        Assert.True(Find(Tile(1, 2) + "/LockButton").activeSelf);
        Assert.Equal(5, Directory.GetFiles(Path.Combine(dataPath, "Cache")).Length);
        Environment.SetEnvironmentVariable("UNITY_WEB_ROOT", null);
        Start();
        Assert.NotNull(Find(Tile(1, 3) + "/rawImg_LineDraft").GetComponent<RawImage>().texture);
        Run("drag " + RowOne + " -1080 0");
        Assert.Equal(3, ActiveChildren(RowOne + "/viewport/content"));
        Transform pool = GameObject.Find("_defaultParent-SelectionPrefabs/item_Texture").transform;
        Assert.False(pool.GetChild(0).gameObject.activeSelf);
    }

    // J4: an album's button opens the All page on its page with its tab on; a tab slides to its album, a drag
    // of more than a fifth of a page turns one page, and Back returns to the albums page.
    [Fact]
    public void AllPageSlidesBetweenAlbums()
    {
        const string All = Selection + "/panel_All";
        Run("click " + Rows + "/item_AlbumObject(Clone)[2]/btn_GotoPanelAll");
        var pages = Find(All + "/scroll_AlbumParent").GetComponent<DigitalColoring.VHScrollRect>();
        Assert.False(IsActive(Selection + "/panel_Main"));
        Assert.Equal(1, pages.CurrentPage);
        Assert.Equal(0.5f, pages.horizontalNormalizedPosition, 3);
        Assert.Equal("album_flowers_on", Find(All + "/btn_Scroll/viewport/content/btn_SlideToAlbum(Clone)[2]").GetComponent<Image>().sprite.name);
        Run("click " + All + "/btn_Scroll/viewport/content/btn_SlideToAlbum(Clone)[1]", "frames 60");
        Assert.Equal(0, pages.CurrentPage);
        Assert.Equal(0f, pages.horizontalNormalizedPosition, 3);
        Assert.Equal("album_flowers_off", Find(All + "/btn_Scroll/viewport/content/btn_SlideToAlbum(Clone)[2]").GetComponent<Image>().sprite.name);
        // Thumbnails spawn on the page in view and on the next one, not on the page after it.
        Assert.Equal(5, ActiveChildren(All + "/scroll_AlbumParent/viewport/content/scroll_Children(Clone)[1]/viewport/content"));
        Assert.Equal(1, ActiveChildren(All + "/scroll_AlbumParent/viewport/content/scroll_Children(Clone)[2]/viewport/content"));
        Assert.Equal(0, ActiveChildren(All + "/scroll_AlbumParent/viewport/content/scroll_Children(Clone)[3]/viewport/content"));
        Run("drag " + All + "/scroll_AlbumParent -300 0", "frames 60");
        Assert.Equal(1, pages.CurrentPage);
        Assert.Equal(0.5f, pages.horizontalNormalizedPosition, 3);
        Run("drag " + All + "/scroll_AlbumParent 150 0", "frames 60");
        Assert.Equal(1, pages.CurrentPage);
        Run("click " + All + "/btn_GoBack", "frames 2");
        Assert.True(IsActive(Selection + "/panel_Main"));
        Assert.False(IsActive(All));
        Assert.Equal(3, ActiveChildren(RowOne + "/viewport/content"));
    }

    // J5: saved works are listed newest first in two columns, with the album thumbnails hidden behind them until the
    // albums button brings them back; once the last one is deleted the list shows "noHistory".
    [Fact]
    public void SavedWorksListNewestFirst()
    {
        const string Item = Works + "/viewport/content/item_Texture(Clone)";
        SaveWork("Animals", "animals", "cat", "33%", "2026-01-01 10:00:00", 0);
        SaveWork("Animals", "animals", "fox", "66%", "2026-01-02 10:00:00", 0, 1);
        SaveWork("Flowers", "flowers", "rose", "0%", "2026-01-03 10:00:00");
        Start();
        Run("click " + Selection + "/panel_Main/btn_Container/btn_HistoricalAlbum", "frames 5");
        Assert.False(IsActive(Works + "/noHistory"));
        Assert.Equal(0, ActiveChildren(RowOne + "/viewport/content"));
        Assert.Equal("btn_historicalalbum_on", Find(Selection + "/panel_Main/btn_Container/btn_HistoricalAlbum").GetComponent<Image>().sprite.name);
        Assert.Equal(new[] { "0%", "66%", "33%" }, new[] { 1, 2, 3 }.Select(i => TextOf(Item + "[" + i + "]/img_ColoringProgressBg/text_ColoringProgress")));
        Assert.Equal(new Vector2(280, -800), ((RectTransform)Find(Item + "[3]").transform).anchoredPosition);
        Assert.Equal(1080, Find(Works + "/viewport/content").GetComponent<RectTransform>().sizeDelta.y);
        for (int i = 0; i < 3; i++) Run("click " + Item, "frames 5", "click " + Dialog + "/btn_Delete", "frames 10");
        Assert.True(IsActive(Works + "/noHistory"));
        Run("click " + Selection + "/panel_Main/btn_Container/btn_Album", "frames 2");
        Assert.False(IsActive(Works));
        Assert.Equal(3, ActiveChildren(RowOne + "/viewport/content"));
    }

    // J6: a saved work's dialog offers Continue (into the game with its progress) or, when finished, Share (the
    // Completed panel), also when its thumbnail was hidden before the picture's data came; Cancel closes it and Delete
    // removes the work's files.
    [Fact]
    public void SavedWorkDialog()
    {
        SaveWork("Animals", "animals", "cat", "33%", "2026-01-01 10:00:00", 0);
        SaveWork("Animals", "animals", "fox", "100%", "2026-01-02 10:00:00", 0, 1, 2);
        Start();
        string first = Works + "/viewport/content/item_Texture(Clone)[1]", second = Works + "/viewport/content/item_Texture(Clone)[2]";
        // fox, finished and newest, comes first. Cancel closes its dialog, and the albums come back on their button.
        Run("click " + Selection + "/panel_Main/btn_Container/btn_HistoricalAlbum", "frames 5", "click " + first, "frames 5");
        Assert.True(IsActive(Dialog + "/btn_Share"));
        Assert.False(IsActive(Dialog + "/btn_Continue"));
        Run("click " + Dialog + "/btn_Cancel", "click " + Selection + "/panel_Main/btn_Container/btn_Album", "frames 10");
        Assert.False(IsActive(Dialog));
        Assert.Equal(3, ActiveChildren(RowOne + "/viewport/content"));
        Run("click " + Selection + "/panel_Main/btn_Container/btn_HistoricalAlbum", "frames 5", "click " + second, "click " + Selection + "/panel_Main/btn_Container/btn_Album", "frames 5");
        Assert.True(IsActive(Dialog + "/btn_Continue"));
        Run("click " + Dialog + "/btn_Cancel");
        Run("click " + Selection + "/panel_Main/btn_Container/btn_HistoricalAlbum", "frames 5", "click " + second, "frames 5");
        Assert.True(IsActive(Dialog + "/btn_Continue"));
        Run("click " + Dialog + "/btn_Continue", "frames 10");
        Assert.Equal("33%", TextOf(Hud + "/img_ColoringProgressBg/text_ColoringProgress"));
        // Leaving the game saves cat again, now the newest: fox is second.
        Run("click " + Hud + "/btn_GoBack", "frames 5", "click " + second, "frames 5", "click " + Dialog + "/btn_Share", "frames 5");
        Assert.Equal(1, Find("Canvas/CompletedPanel(Clone)").GetComponent<CanvasGroup>().alpha);
        Run("click Canvas/CompletedPanel(Clone)/btn_GoBack", "frames 5", "click " + second, "frames 5", "click " + Dialog + "/btn_Delete", "frames 5");
        Assert.False(IsActive(Dialog));
        Assert.Single(Directory.GetFiles(Path.Combine(dataPath, "Historical", "Json")));
        Assert.Equal(1, ActiveChildren(Works + "/viewport/content"));
    }

    // J7: the locked picture opens the video popup with its preview; the rewarded video is asked of the Android
    // host; a fake unlock opens the game once and the picture stays locked; an unlock reward is saved.
    [Fact]
    public void LockedPictureUnlocksWithARewardedVideo()
    {
        string dog = Tile(1, 2), popupPath = Selection + "/ad_window";
        StartOnALaterDay();
        var popup = Find(popupPath).GetComponent<WatchVideoPopup>();
        Run("click " + dog, "frames 5");
        Assert.True(popup.isShowing);
        Assert.NotNull(popup.image.texture);
        Run("click " + popupPath + "/btn_Close");
        Assert.False(popup.isShowing);
        Run("click " + dog, "frames 5", "click " + popupPath + "/btn_Watch");
        Assert.Contains("Umeng: Event WatchVideoImage", Log);
        Assert.Contains("Android: currentActivity.showRewardVideo(1)", Log);
        Run("reward fake", "frames 10");
        Assert.False(popup.isShowing);
        Assert.Equal(1, Find("Canvas/GamePanel(Clone)").GetComponent<CanvasGroup>().alpha);
        Run("back", "frames 5");
        Assert.True(IsActive(dog + "/LockButton"));
        Run("click " + dog, "frames 5", "click " + popupPath + "/btn_Watch", "reward unlock");
        Assert.False(IsActive(dog + "/LockButton"));
        Start();
        Assert.False(IsActive(dog + "/LockButton"));
        Run("click " + dog, "frames 10");
        Assert.False(popup.isShowing);
        Assert.Equal(1, Find("Canvas/GamePanel(Clone)").GetComponent<CanvasGroup>().alpha);
    }

    // J16: the music button turns the menu music off and on, and the choice is kept.
    [Fact]
    public void MusicToggleIsKept()
    {
        Run("click " + Selection + "/MusicBtn");
        Assert.Equal(0, GameObject.Find("AudioSourceGameObject").GetComponent<AudioSource>().volume);
        Start();
        Assert.Equal(0, GameObject.Find("AudioSourceGameObject").GetComponent<AudioSource>().volume);
        Assert.Equal("btn_music_off", Find(Selection + "/MusicBtn").GetComponent<Image>().sprite.name);
        Run("click " + Selection + "/MusicBtn");
        Assert.Equal(1, GameObject.Find("AudioSourceGameObject").GetComponent<AudioSource>().volume);
        Assert.Equal("btn_music_on", Find(Selection + "/MusicBtn").GetComponent<Image>().sprite.name);
    }

    // J17: the pixel-art button loads LibraryScene, where AdsInit sets up the ads; MainManager stays.
    [Fact]
    public void PixelArtButtonLoadsTheLibraryScene()
    {
        StartOnALaterDay();
        Run("click " + Selection + "/panel_Main/btn_Container/btn_PixelArt", "frames 1");
        Assert.Equal("LibraryScene", SceneManager.GetActiveScene().name);
        Assert.True(GlobalControl.Instance == null);
        Assert.Contains("Android: currentActivity.InitIntAds(1)\nAndroid: currentActivity.InitRewardVideo(1)", Log);
        Assert.Contains("Android: currentActivity.DestoryAds(1)", Log);
    }
}
