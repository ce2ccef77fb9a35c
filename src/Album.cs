/*
 * Tracks one album's texture items for two selection panels, Main and All, and decides which items
 * are visible while a panel scrolls. Each panel has its own scroll rect, set through its setter,
 * and its own shown flag. AlbumShow only raises the flag. AlbumChildrenScrollDragEvent ignores a
 * panel until that flag is up, then shows or hides every item by testing its edges against that
 * panel's viewport. AlbumHide hides all items for the panel and lowers the flag, so later drag
 * events for it are ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using DigitalColoring;

public class Album
{
    public readonly AlbumCategory albumCategory;
    public readonly string albumName;
    public readonly string albumFolderName;
    public Album(AlbumCategory albumCategory, string albumName, string albumFolderName)
    {
        this.albumCategory = albumCategory;
        this.albumName = albumName;
        this.albumFolderName = albumFolderName;

        // Both collections are created empty here and assigned nowhere else. Dict_TextureItem is
        // keyed by texture name and is what every show and hide loop walks.
        List_TextureInfoName = new List<string>();
        Dict_TextureItem = new Dictionary<string, TextureItem>();
    }

    /// <summary>
    /// Each panel's scroll rect must be set before a drag event for that panel, because its
    /// viewport and scroll direction are read there.
    /// </summary>
    public DigitalColoring.VHScrollRect Main_Scroll_AlbumChildren { get; private set; }
    public DigitalColoring.VHScrollRect All_Scroll_AlbumChildren { get; private set; }
    public List<string> List_TextureInfoName { get; private set; }
    public Dictionary<string, TextureItem> Dict_TextureItem { get; private set; }

    public void SetPanel_Main_Scroll_AlbumChildren(DigitalColoring.VHScrollRect scroll_Children)
    {
        Main_Scroll_AlbumChildren = scroll_Children;
    }

    public void SetPanel_All_Scroll_AlbumChildren(DigitalColoring.VHScrollRect scroll_Children)
    {
        All_Scroll_AlbumChildren = scroll_Children;
    }

    bool isAlbumShow_Main;
    bool isAlbumShow_All;
    public void AlbumShow(SelectionPanelEnum panelEnum)
    {
        if (panelEnum == SelectionPanelEnum.Main)
        {
            if (!isAlbumShow_Main)
            {
                isAlbumShow_Main = true;
            }
        }
        if (panelEnum == SelectionPanelEnum.All)
        {
            if (!isAlbumShow_All)
            {
                isAlbumShow_All = true;
            }
        }
    }

    public void AlbumHide(SelectionPanelEnum panelEnum)
    {
        if (panelEnum == SelectionPanelEnum.Main)
        {
            // Items are hidden only on the change from shown to hidden, so a repeated AlbumHide
            // for the same panel skips the loop.
            if (isAlbumShow_Main)
            {
                foreach (var item in Dict_TextureItem.Values)
                {
                    item.TextureItemHide(panelEnum);
                }
                isAlbumShow_Main = false;
            }
        }
        if (panelEnum == SelectionPanelEnum.All)
        {
            if (isAlbumShow_All)
            {
                foreach (var item in Dict_TextureItem.Values)
                {
                    item.TextureItemHide(panelEnum);
                }
                isAlbumShow_All = false;
            }
        }
    }

    /// <summary>
    /// ScrollView滑动图片的回调
    /// </summary>
    public void AlbumChildrenScrollDragEvent(SelectionPanelEnum panelEnum)
    {
        if (panelEnum == SelectionPanelEnum.Main)
        {
            if (!isAlbumShow_Main)
            {
                return;
            }
        }
        if (panelEnum == SelectionPanelEnum.All)
        {
            if (!isAlbumShow_All)
            {
                return;
            }
        }

        // Every item gets TextureItemShow or TextureItemHide on every drag event, whether or not
        // its state changed.
        foreach (var item in Dict_TextureItem.Values)
        {
            var viewport = new RectTransform();
            var localPos = Vector3.zero;
            bool isHorizontal = false;
            var center = Vector2.zero;
            var rectXMin = 0f;
            var rectXMax = 0f;
            var rectYMin = 0f;
            var rectYMax = 0f;
            switch (panelEnum)
            {
                case SelectionPanelEnum.Main:
                    viewport = Main_Scroll_AlbumChildren.viewport;
                    // The item's stored local position goes through that panel's parent to a world
                    // position, so the test follows the content as it scrolls.
                    localPos = item.main_Parent.TransformPoint(item.Main_LocalPosition);
                    isHorizontal = Main_Scroll_AlbumChildren.horizontal;
                    rectXMin = item.main_rectXMin;
                    rectXMax = item.main_rectXMax;
                    rectYMin = item.main_rectYMin;
                    rectYMax = item.main_rectYMax;
                    break;
                case SelectionPanelEnum.All:
                    viewport = All_Scroll_AlbumChildren.viewport;
                    localPos = item.all_Parent.TransformPoint(item.All_LocalPosition);
                    isHorizontal = All_Scroll_AlbumChildren.horizontal;
                    rectXMin = item.all_rectXMin;
                    rectXMax = item.all_rectXMax;
                    rectYMin = item.all_rectYMin;
                    rectYMax = item.all_rectYMax;
                    break;
            }

            // With a null camera the world point is read as a screen point and mapped into the
            // viewport's local space. This gives the item centre in the same coordinates as
            // viewport.rect.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewport, localPos, null, out center);
            if (isHorizontal)
            {
                // An item is visible when its left or right edge lies inside the viewport's x
                // range. Example: viewport -500..500, rectXMin -250, rectXMax 250. A centre of 520
                // puts the left edge at 270, inside, so the item is shown. A centre of 800 gives
                // edges 550 and 1050, both outside, so it is hidden.
                if ((center.x + rectXMin >= viewport.rect.xMin && center.x + rectXMin <= viewport.rect.xMax)
                    || (center.x + rectXMax >= viewport.rect.xMin && center.x + rectXMax <= viewport.rect.xMax))
                {
                    item.TextureItemShow(panelEnum);
                }
                else
                {
                    item.TextureItemHide(panelEnum);
                }
            }
            else
            {
                // Vertical scrolling applies the same edge test on y against the viewport's y
                // range.
                if ((center.y + rectYMin >= viewport.rect.yMin && center.y + rectYMin <= viewport.rect.yMax)
                    || (center.y + rectYMax >= viewport.rect.yMin && center.y + rectYMax <= viewport.rect.yMax))
                {
                    item.TextureItemShow(panelEnum);
                }
                else
                {
                    item.TextureItemHide(panelEnum);
                }
            }
        }
    }
}
