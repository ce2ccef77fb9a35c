using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The category window's scroll views, which the larger app hosts: a scene of the tests' own.
public class ScrollTests : IDisposable
{
    private readonly string scenes = Engine.ScenesFolder;

    public ScrollTests()
    {
        Engine.Reset();
        Engine.ScenesFolder = Path.Combine(AppContext.BaseDirectory, "Scenes");
        SceneManager.LoadScene("Scrolls");
        Engine.RunFrames(1);
    }

    public void Dispose()
    {
        Engine.Reset();
        Engine.ScenesFolder = scenes;
    }

    // J23: SubScroll_Vert shows a long sprite list in a few recycled items; a sideways drag goes to the page view
    // and turns the page by clicking its tab.
    [Fact]
    public void SubScrollRecyclesItemsAndPagesSideways()
    {
        const string page = "Canvas/Scroll View/viewport/content/page1";
        var scroll = Host.Find(page).GetComponent<SubScroll_Vert>();
        List<Sprite> sprites = Enumerable.Range(0, 10).Select(i => new Sprite { name = "s" + i }).ToList();
        scroll.Init(sprites, 20, Host.Find("Canvas/item").GetComponent<ScrollItem>(), 1920);
        Func<string> shown = () => string.Join(" ", Enumerable.Range(0, scroll.content.childCount).Select(i => scroll.content.GetChild(i).GetComponent<Image>().sprite.name));
        Assert.Equal("s0 s1 s2 s3 s4", shown());
        Host.Drag(page, 0, 700, 10);
        Assert.Equal(5, scroll.content.childCount);
        Assert.Equal("s4 s5 s6 s7 s8", shown());
        bool turned = false;
        Host.Find("Canvas/AllCatWindow/btn_Scroll/content/tab2").GetComponent<Button>().onClick.AddListener(() => turned = true);
        Host.Drag(page, -400, 0, 10);
        Assert.True(turned);
        Assert.Equal(0, ((RectTransform)scroll.content).anchoredPosition.x);
    }

    // J24: the global VHScrollRect scrolls itself on horizontal drags and hands the others to its parentScroll.
    [Fact]
    public void VHScrollRectHandsVerticalDragsToItsParent()
    {
        const string row = "Canvas/list/viewport/content/row";
        var rowScroll = Host.Find(row).GetComponent<VHScrollRect>();
        var list = Host.Find("Canvas/list").GetComponent<ScrollRect>();
        rowScroll.parentScroll = list;
        Host.Drag(row, -500, 0, 10);
        Assert.Equal(new Vector2(-500, 0), rowScroll.content.anchoredPosition);
        Assert.Equal(Vector2.zero, list.content.anchoredPosition);
        Host.Drag(row, 0, 500, 10);
        Assert.Equal(new Vector2(-500, 0), rowScroll.content.anchoredPosition);
        Assert.Equal(new Vector2(0, 500), list.content.anchoredPosition);
    }
}
