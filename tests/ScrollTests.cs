using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The pixel-art part's category window in LibraryScene, reached with the pixel-art button.
public class ScrollTests : GameTest
{
    private const string Page = "Canvas/Scroll View/viewport/content/page1";

    public ScrollTests()
    {
        Run("click " + Selection + "/panel_Main/btn_Container/btn_PixelArt", "frames 1");
    }

    // J23: SubScroll_Vert shows a long sprite list in a few recycled items, each sprite once, and a short list in a slot
    // a sprite; a sideways drag goes to the page view, which turns the page by clicking its tab.
    [Fact]
    public void SubScrollRecyclesItemsAndPagesSideways()
    {
        var scroll = Find(Page).GetComponent<SubScroll_Vert>();
        Func<string> shown = () => string.Join(" ", Enumerable.Range(0, scroll.content.childCount).Select(i => scroll.content.GetChild(i).GetComponent<Image>().sprite.name));
        Assert.Equal("page1_0 page1_1 page1_2 page1_3 page1_4", shown());
        Run("drag \"" + Page + "\" 0 100");
        Assert.Equal("page1_2 page1_3 page1_4 page1_5 page1_6", shown());
        Run("drag \"" + Page + "\" 0 600");
        Assert.Equal("page1_4 page1_5 page1_6 page1_7 page1_8", shown());
        // The recycled items move to their sprites' places: the ninth 320 px further down than the first.
        Assert.Equal(-(150 + 8 * 320), scroll.content.GetChild(4).localPosition.y);
        var pages = Find("Canvas/Scroll View").GetComponent<ScrollRect>();
        Vector2 before = ((RectTransform)scroll.content).anchoredPosition;
        Run("drag \"" + Page + "\" -400 100");
        Assert.Equal(1f, pages.horizontalNormalizedPosition, 3);
        Assert.Equal(before, ((RectTransform)scroll.content).anchoredPosition);
        var page2 = Find("Canvas/Scroll View/viewport/content/page2").GetComponent<SubScroll_Vert>();
        int slots = page2.content.childCount;
        page2.Init(Enumerable.Range(0, 3).Select(n => new Sprite { name = "few_" + n }).ToList(), 20, Find("Canvas/item").GetComponent<ScrollItem>(), 1920);
        Assert.Equal(slots + 3, page2.content.childCount);
    }

    // J24: the global VHScrollRect scrolls itself on horizontal drags and hands the others to its parentScroll.
    [Fact]
    public void VHScrollRectHandsVerticalDragsToItsParent()
    {
        const string row = "Canvas/list/viewport/content/row";
        var rowScroll = Find(row).GetComponent<VHScrollRect>();
        var list = Find("Canvas/list").GetComponent<ScrollRect>();
        Run("drag " + row + " -500 200");
        Assert.Equal(new Vector2(-500, 0), rowScroll.content.anchoredPosition);
        Assert.Equal(Vector2.zero, list.content.anchoredPosition);
        Run("drag " + row + " 200 500");
        Assert.Equal(new Vector2(-500, 0), rowScroll.content.anchoredPosition);
        Assert.Equal(new Vector2(0, 500), list.content.anchoredPosition);
    }
}
