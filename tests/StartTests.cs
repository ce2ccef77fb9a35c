using System.Linq;
using DigitalColoring;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    private static string[] RowTitles()
    {
        Transform rows = Find(Rows).transform;
        return Enumerable.Range(0, rows.childCount).Select(i => rows.GetChild(i).Find("img_AlbumName/text").GetComponent<UnityEngine.UI.Text>().text).ToArray();
    }

    // J1: on the first frame the built-in albums have a row on the albums page and a page and tab on the All page,
    // behind the loading screen, with the menu music playing.
    [Fact]
    public void FirstFrameShowsBuiltInAlbums()
    {
        Host.Start();
        Assert.True(Find("GamePanelCanvas/item_Loading/img_LoadingBg").activeInHierarchy);
        Assert.Equal(new[] { "动物", "花卉" }, RowTitles());
        Transform all = Find(Selection).transform.Find("panel_All");
        Assert.Equal(2, all.Find("scroll_AlbumParent/viewport/content").childCount);
        Assert.Equal("花卉", all.Find("btn_Scroll/viewport/content").GetChild(1).Find("text").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("btn_album_on", Find(Selection + "/panel_Main/btn_Container/btn_Album").GetComponent<UnityEngine.UI.Image>().sprite.name);
        AudioSource music = Find("AudioSourceGameObject").GetComponent<AudioSource>();
        Assert.True(music.isPlaying && music.loop);
        Assert.Equal("bgm-3", music.clip.name);
    }

    // J2: the server's catalogue adds its album's row and images, and the loading screen goes, also when it fails.
    [Fact]
    public void ServerCatalogueIsMerged()
    {
        Assert.Equal(new[] { "动物", "花卉", "图形" }, RowTitles());
        Assert.True(GlobalControl.Instance.GetAlbumDict()["Shapes"].Dict_TextureItem["star"].isPureVector);
        Assert.False(Find("GamePanelCanvas").transform.Find("item_Loading").gameObject.activeSelf);
        Assert.NotNull(Find(Tile(3, 1) + "/rawImg_LineDraft").GetComponent<UnityEngine.UI.RawImage>().texture);
        System.Environment.SetEnvironmentVariable("UNITY_WEB_ROOT", null);
        Start();
        Assert.Equal(new[] { "动物", "花卉" }, RowTitles());
        Assert.False(Find("GamePanelCanvas").transform.Find("item_Loading").gameObject.activeSelf);
    }
}
