/*
 * Pages the outer scroll view after a cross-axis drag. The page is read from the parent's
 * horizontal position and nudged one step by a large enough move, then selected by clicking the
 * matching button under AllCatWindow.instance.btnScroll.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SubScroll_Vert : SubScroll
{
    private int CurrentPage;
    private int lastPage;
    private float lastHorizontalNormalizedPosition;
    protected override void Start()
    {
        base.Start();
    }
    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        lastHorizontalNormalizedPosition = scrollParent.horizontalNormalizedPosition;

        // Position times page count, clamped: with 4 pages, 0.5 gives page 2 and 1.0 gives 4,
        // clamped to 3.
        lastPage = (int)(scrollParent.horizontalNormalizedPosition * (scrollParent.content.childCount));
        lastPage = Mathf.Clamp(lastPage, 0, scrollParent.content.childCount - 1);
    }
    public override void EndDrag()
    {
        base.EndDrag();
        CurrentPage = (int)(scrollParent.horizontalNormalizedPosition * (scrollParent.content.childCount));
        CurrentPage = Mathf.Clamp(CurrentPage, 0, scrollParent.content.childCount - 1);

        float moveSpeed = scrollParent.horizontalNormalizedPosition - lastHorizontalNormalizedPosition;
        // A move of a fifth of one page step, 1/3/5 ≈ 0.067 for 4 pages, steps one page from
        // lastPage.
        if (moveSpeed > 0 && Mathf.Abs(moveSpeed) >= (1f / (scrollParent.content.childCount - 1) * 1f / 5f))
        {
            CurrentPage = Mathf.Min(lastPage + 1, scrollParent.content.childCount - 1);
        }
        else if (moveSpeed < 0 && Mathf.Abs(moveSpeed) >= (1f / (scrollParent.content.childCount - 1) * 1f / 5f))
        {
            CurrentPage = Mathf.Max(lastPage - 1, 0);
        }

        AllCatWindow.instance.btnScroll.content.GetChild(CurrentPage).GetComponent<Button>().onClick.Invoke();
    }
}
