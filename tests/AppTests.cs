using System;
using System.IO;
using DigitalColoring;
using UnityEngine;
using Xunit;

public class AppTests : GameTest
{
    // J18: the back key closes the video popup, leaves the All page, a game and the Completed panel, and on the
    // albums page quits the app.
    [Fact]
    public void BackKeyOnEachPanel()
    {
        SaveWork("Animals", "animals", "fox", "100%", "2026-01-01 10:00:00", 0, 1, 2);
        Start();
        Run("frames 10", "click " + Tile(1, 2), "frames 5", "back");
        Assert.False(Find(Selection + "/ad_window").GetComponent<WatchVideoPopup>().isShowing);
        Run("click " + Rows + "/item_AlbumObject(Clone)[1]/btn_GotoPanelAll", "back");
        Assert.True(IsActive(Selection + "/panel_Main"));
        Run("frames 10", "click " + Tile(1, 1), "frames 10", "back");
        Assert.Equal(0, Find("Canvas/GamePanel(Clone)").GetComponent<CanvasGroup>().alpha);
        Run("frames 10", "click " + Tile(1, 3), "frames 10", "back");
        Assert.Equal(0, Find("Canvas/CompletedPanel(Clone)").GetComponent<CanvasGroup>().alpha);
        Assert.False(Engine.HasQuit);
        Run("frames 5", "back");
        Assert.True(Engine.HasQuit);
        Assert.Contains("Umeng: PageEnd DigitalColoringGame", Log);
    }

    // J20: when the server's ClearCacheDate is newer than the last clearing, the download cache is deleted and the
    // server's date kept; an older server date leaves the cache alone.
    [Fact]
    public void CacheIsClearedWhenTheServerSaysSo()
    {
        string marker = Path.Combine(dataPath, "Cache", "marker");
        File.WriteAllText(marker, string.Empty);
        Start();
        Assert.True(File.Exists(marker));
        PlayerPrefs.SetString("LastClearCacheDate", new DateTime(2019, 12, 31).ToString(System.Globalization.CultureInfo.InvariantCulture));
        Start();
        Assert.False(File.Exists(marker));
        Assert.Equal(new DateTime(2020, 1, 1), GlobalControl.Instance.GetLastClearCacheDate());
    }
}
