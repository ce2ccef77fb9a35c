/*
 * Shows a long sprite list with a few recycled ScrollItem children and hands cross-axis drags to
 * an outer ScrollRect. Init sizes the content and creates the first itemNum items. Each frame,
 * ScrollMoved moves the child that left the view to the opposite end and gives it the next sprite,
 * using child order (child 0 holds leftestIndex) to pick which one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class SubScroll : ScrollRect
{
    protected ScrollRect scrollParent;
    public List<Sprite> sprites;
    private Vector2 itemSize;
    private Vector2 displayRange;
    private bool isHorizontalMove;
    private int leftestIndex;
    private int imageNum;
    private int spacing;
    public int itemNum;
    private Vector3 lastPos;
    private bool movingRight;
    protected override void Start()
    {
        base.Start();
        // ScrollRect also runs outside play mode, so the parent lookup is skipped there.
        if (!Application.isPlaying)
            return;
        Transform temp = transform;

        // Walks up to the nearest ancestor named "Scroll View", stopping at the root if none
        // exists; that object's ScrollRect becomes scrollParent.
        do
        {
            temp = temp.parent;
        } while (temp.parent != null && (temp.name != "Scroll View"));

        scrollParent = temp.GetComponent<ScrollRect>();
        lastPos = content.localPosition;
    }
    private bool moveSubScroll
    {
        get
        {
            // True when the gesture runs along this view's own axis: a horizontal drag on a
            // horizontal view, or a vertical drag on one that is not horizontal.
            return (isHorizontalMove && this.horizontal) || (!isHorizontalMove && !this.horizontal);
        }
    }
    private void Update()
    {
        if (!Application.isPlaying)
            return;
        ScrollMoved();
    }
    public void Init(List<Sprite> sprites, int spacing, ScrollItem prefab_ScrollItem, float rightLimit)
    {
        this.sprites = sprites;
        this.imageNum = sprites.Count;
        this.spacing = spacing;


        itemSize = prefab_ScrollItem.GetComponent<RectTransform>().sizeDelta;
        displayRange = new Vector2(0, rightLimit);
        // Slot count comes from screen width: a 1080 px screen and 300 px items give 3 + 2 = 5
        // slots, but never more slots than sprites.
        itemNum = Mathf.Min((int)(Screen.width / itemSize.x) + 2, imageNum);
        if (this.horizontal)
        {
            // Content fits all sprites, not just the pooled items: 10 sprites 300 wide with
            // spacing 20 give 3000 + 180 = 3180.
            content.sizeDelta = new Vector2(itemSize.x * imageNum + spacing * (imageNum - 1), itemSize.y);
        }
        else
        {
            content.sizeDelta = new Vector2(itemSize.x, itemSize.y * imageNum + spacing * (imageNum - 1));
        }
        // leftestIndex is still 0 here, so item 0 becomes the first sibling and the rest follow in
        // order.
        for (int i = 0; i < itemNum; i++)
        {
            ScrollItem newItem = Instantiate(prefab_ScrollItem, content);
            newItem.Init();
            SetItemIndex(newItem, i);
            newItem.name = i.ToString();
        }
    }
    public Vector2 GetItemPos(int index)
    {
        // Returns the item centre: width 300, spacing 20 and index 2 give 150 + 600 + 40 = 790;
        // vertical positions grow downward as negative y.
        if (this.horizontal)
            return new Vector2(itemSize.x / 2 + index * itemSize.x + index * spacing, 0);
        else
            return new Vector2(itemSize.x / 2, -(itemSize.y / 2 + index * itemSize.y + index * spacing));
    }
    private void ScrollMoved()
    {
        // Moves under one unit are ignored, and at most one item is recycled per frame.
        if ((content.localPosition - lastPos).magnitude < 1)
            return;
        lastPos = content.localPosition;
        if (movingRight)
        {
            if (leftestIndex <= 0)
                return;
            if (this.horizontal)
            {
                // Fires when the leftmost item's left edge has moved past 0 into view; the last
                // child is then reused for the lower index.
                if (content.localPosition.x + GetItemPos(leftestIndex).x - itemSize.x / 2 > 0)
                {
                    leftestIndex--;
                    SetItemIndex(content.GetChild(content.childCount - 1).GetComponent<ScrollItem>(), leftestIndex);
                }
            }
            else
            {
                if (content.localPosition.y + GetItemPos(leftestIndex).y < 0)
                {
                    leftestIndex--;
                    SetItemIndex(content.GetChild(content.childCount - 1).GetComponent<ScrollItem>(), leftestIndex);
                }
            }
        }
        else
        {
            // leftestIndex + itemNum - 1 is the last item shown; this keeps the next index,
            // leftestIndex + itemNum, inside sprites.
            if (leftestIndex + itemNum - 1 >= imageNum - 1)
                return;
            if (this.horizontal)
            {
                // Fires when the last item's right edge is left of displayRange.y: with 5 items
                // 300 wide, spacing 20 and a limit of 1080, item 4 ends at 1580, so content x
                // below -500 reuses child 0 as index 5.
                if (content.localPosition.x + GetItemPos(leftestIndex + itemNum - 1).x + itemSize.x / 2 < displayRange.y)
                {
                    leftestIndex++;
                    SetItemIndex(content.GetChild(0).GetComponent<ScrollItem>(), leftestIndex + itemNum - 1);
                }
            }
            else
            {
                if (content.localPosition.y + GetItemPos(leftestIndex + itemNum - 1).y > -displayRange.y)
                {
                    leftestIndex++;
                    SetItemIndex(content.GetChild(0).GetComponent<ScrollItem>(), leftestIndex + itemNum - 1);
                }
            }
        }
    }
    private void SetItemIndex(ScrollItem item, int index)
    {
        item.SetImage(sprites[index]);
        MoveItemToIndex(item, index);
        // Putting the item first or last keeps child order equal to index order, which ScrollMoved
        // depends on.
        if (index == leftestIndex)
            item.transform.SetAsFirstSibling();
        else
            item.transform.SetAsLastSibling();
    }
    private void MoveItemToIndex(ScrollItem item, int index)
    {
        item.transform.localPosition = GetItemPos(index);
    }
    public override void OnBeginDrag(PointerEventData eventData)
    {
        // The axis is fixed once from the first delta; equal deltas count as vertical.
        isHorizontalMove = Mathf.Abs(eventData.delta.x) > Mathf.Abs(eventData.delta.y);
        if (moveSubScroll)
        {
            base.OnBeginDrag(eventData);
        }
        else
        {
            scrollParent.OnBeginDrag(eventData);
        }
    }
    public override void OnDrag(PointerEventData eventData)
    {

        if (moveSubScroll)
        {
            base.OnDrag(eventData);
            // Positive x or negative y deltas reveal lower indexes, so ScrollMoved then recycles
            // toward the start.
            movingRight = (this.horizontal && eventData.delta.x > 0) ||
                (this.vertical && eventData.delta.y < 0);
        }
        else
        {
            scrollParent.OnDrag(eventData);
        }
    }
    public override void OnEndDrag(PointerEventData eventData)
    {
        if (moveSubScroll)
        {
            base.OnEndDrag(eventData);
        }
        else
        {
            scrollParent.OnEndDrag(eventData);
            // EndDrag runs only when the gesture went to scrollParent, so subclasses can react to
            // the parent's scrolling.
            EndDrag();
        }

    }
    public virtual void EndDrag()
    {

    }
}
