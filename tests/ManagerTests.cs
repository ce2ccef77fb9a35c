using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using DigitalColoring;
using UnityEngine;
using Xunit;

// The managers' rules, on a running game.
public class ManagerTests : GameTest
{
    private const string Store = "https://cdn.example/coloring/TextureInfoFolder_v4/";

    // An album's pictures merge without repeats; new pictures go first; the rows and pages are sized for their pictures.
    [Fact]
    public void CataloguesMergeAndLayOut()
    {
        Dictionary<string, Album> albums = GlobalControl.Instance.GetAlbumDict();
        GlobalControl.Instance.ParseImagesData(File.ReadAllText(Path.Combine(WebRoot, "cdn.example/coloring/TextureInfoFolder_v4/animals/images.json")), albums["Animals"]);
        Album animals = albums["Animals"];
        Assert.Equal(new[] { "cat", "dog", "fox", "owl", "bee" }, animals.List_TextureInfoName);
        Assert.Equal(2160, animals.Main_Scroll_AlbumChildren.content.sizeDelta.x);
        Assert.Equal(1600, animals.All_Scroll_AlbumChildren.content.sizeDelta.y);
        Assert.Equal(new Vector2(800, -800), animals.Dict_TextureItem["owl"].All_AnchoredPosition);
        GlobalControl.Instance.ParseImagesData("{\"TextureItems\":[{\"name\":\"elk\",\"isLock\":false,\"isNew\":true}]}", animals);
        Assert.Equal("elk", animals.List_TextureInfoName[0]);
        Assert.Equal(new Vector2(650, 0), animals.Dict_TextureItem["cat"].Main_AnchoredPosition);
    }

    // Saved works: a missing one reads as null, deleting removes its JSON and picture, and the list of all waits for a
    // folder.
    [Fact]
    public void SavedWorksLoadAndDelete()
    {
        var answers = new List<object>();
        GlobalControl.Instance.LoadAllHistorical(list => answers.Add(list));
        GlobalControl.Instance.LoadHistoricalObject("cat", json => answers.Add(json ?? "none"));
        Engine.RunFrames(3);
        Assert.Equal(new object[] { "none" }, answers);
        SaveWork("Animals", "animals", "cat", "33%", "2026-01-01 10:00:00", 0);
        GlobalControl.Instance.SaveHistoricalColoring("cat", new Texture2D(8, 8, TextureFormat.RGBA32, false));
        GlobalControl.Instance.DeleteHistoricalObject("cat");
        Assert.Empty(Directory.GetFiles(Path.Combine(dataPath, "Historical"), "*", SearchOption.AllDirectories));
        GlobalControl.Instance.LoadAllHistorical(list => answers.Add(list.Count));
        Engine.RunFrames(3);
        Assert.Equal(0, answers.Last());
    }

    // Downloads: a missing file is an HTTP error, an archive with no entry an unzip error, neither cached; a good
    // one is cached and read back when the server is gone; a colourful picture's JSON stays cached when its colour
    // artwork fails.
    [Fact]
    public void DownloadsAreCachedAndFailuresReported()
    {
        string root = Path.Combine(dataPath, "web"), folder = Path.Combine(root, "cdn.example/coloring/TextureInfoFolder_v4/t/Json");
        Directory.CreateDirectory(folder);
        ZipFile.Open(Path.Combine(folder, "empty.zip"), ZipArchiveMode.Create).Dispose();
        File.Copy(Path.Combine(WebRoot, "cdn.example/coloring/TextureInfoFolder_v4/animals/Json/cat.zip"), Path.Combine(folder, "cat.zip"));
        Environment.SetEnvironmentVariable("UNITY_WEB_ROOT", root);
        Directory.Delete(Path.Combine(dataPath, "Cache"), true);
        var answers = new List<string>();
        GlobalControl.Instance.LoadTextureInfo(null, Store + "t/Json/none.zip", (error, json) => answers.Add(error));
        GlobalControl.Instance.LoadTextureInfo(null, Store + "t/Json/empty.zip", (error, json) => answers.Add(error));
        GlobalControl.Instance.LoadColorfulTextureInfo(Store + "t/Json/cat.zip", Store + "t/Recolor/cat.png", (error, json, png) => answers.Add(error));
        Engine.RunFrames(10);
        Assert.Equal(new[] { "HTTP/1.1 404 Not Found", "Unzip the zip file failed.", "recolorpngHTTP/1.1 404 Not Found" }, answers);
        Assert.Single(Directory.GetFiles(Path.Combine(dataPath, "Cache")));
        File.Delete(Path.Combine(folder, "cat.zip"));
        GlobalControl.Instance.LoadTextureInfo(null, Store + "t/Json/cat.zip", (error, json) => answers.Add(GlobalControl.Instance.ParseTextureInfo(json).PartsList.Count.ToString()));
        Engine.RunFrames(3);
        Assert.Equal("3", answers.Last());
    }

    // The pool hands back a returned object before making a new one and turns away objects it did not make; the
    // panel stack reuses a panel's one instance, and popping past the bottom does nothing.
    [Fact]
    public void PoolAndPanelStack()
    {
        GameObject first = GlobalControl.Instance.Spawn("GamePrefabs/btn_Color");
        GlobalControl.Instance.UnSpawn(first);
        Assert.Same(first, GlobalControl.Instance.Spawn("GamePrefabs/btn_Color"));
        new SubPool("GamePrefabs/btn_Color").UnSpawn(first);
        Assert.True(first.activeSelf);
        Assert.Contains("Error: 当前池不包含该对象", Log);
        var selection = Find(Selection).GetComponent<CanvasGroup>();
        GlobalControl.Instance.PopPanel();
        GlobalControl.Instance.PopPanel();
        Assert.Equal(0, selection.alpha);
        GlobalControl.Instance.PushPanel(PanelType.SelectionPanel);
        Assert.Equal(1, selection.alpha);
        Assert.Equal(1, Find("Canvas").transform.childCount);
    }

    // The first launch's and a picture's dates are taken on the first question and then kept, also across a change of
    // the device's language; the last cache clearing defaults to yesterday.
    [Fact]
    public void DatesAreKept()
    {
        DateTime first = GlobalControl.Instance.GetApplicationFirstLaunchDate();
        Assert.True((DateTime.Now - first).TotalMinutes < 1);
        Assert.Equal(1, (int)Math.Round((DateTime.Now - GlobalControl.Instance.GetLastClearCacheDate()).TotalDays));
        Assert.True((DateTime.Now - GlobalControl.Instance.GetTextureItemDate("star")).TotalMinutes < 1);
        PlayerPrefs.SetString("ApplicationFirstLaunchDate", new DateTime(2026, 1, 1).ToString(CultureInfo.InvariantCulture));
        PlayerPrefs.SetString("TextureItemDate_star", new DateTime(2026, 1, 2).ToString(CultureInfo.InvariantCulture));
        Start();
        Assert.Equal(new DateTime(2026, 1, 1), GlobalControl.Instance.GetApplicationFirstLaunchDate());
        Assert.Equal(new DateTime(2026, 1, 2), GlobalControl.Instance.GetTextureItemDate("star"));
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("en-US");
        DateTime elk = GlobalControl.Instance.GetTextureItemDate("elk");
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.Equal(elk, GlobalControl.Instance.GetTextureItemDate("elk"));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    // A saved work of a locked picture shows the lock, and a click asks for the video instead of opening it.
    [Fact]
    public void SavedWorkOfALockedPictureStaysLocked()
    {
        SaveWork("Animals", "animals", "dog", "33%", "2026-01-01 10:00:00", 0);
        StartOnALaterDay();
        string work = Selection + "/panel_Main/scroll_HistoricalAlbum/viewport/content/item_Texture(Clone)";
        Run("click " + Selection + "/panel_Main/btn_Container/btn_HistoricalAlbum", "frames 5");
        Assert.True(IsActive(work + "/LockButton"));
        Run("click " + work, "frames 5");
        Assert.Contains("Android: currentActivity.showRewardVideo(1)", Log);
        Assert.False(IsActive(Selection + "/panel_Main/panel_SelectedHistorical"));
    }

    // An older saved record's picture flags give way to the catalogue's, so the work is saved again as colourful.
    [Fact]
    public void SavedFlagsFollowTheCatalogue()
    {
        SaveWork("Flowers", "flowers", "rose", "0%", "2026-01-01 10:00:00");
        Start();
        Run("frames 10", "click " + Tile(2, 1), "frames 10", "tap 540 1128", "back", "frames 5");
        string json = File.ReadAllText(Directory.GetFiles(Path.Combine(dataPath, "Historical", "Json")).Single());
        Assert.Contains("\"IsPureVector\":false,\"IsColorful\":true", json);
    }
}
