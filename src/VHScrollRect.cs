/*
 * ScrollRect that scrolls itself only for gestures that start mostly horizontal and passes all
 * others to parentScroll.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;

public class VHScrollRect : ScrollRect
{
    public ScrollRect parentScroll;
    private bool isHorizontalMove;
    public override void OnBeginDrag(PointerEventData eventData)
    {
        // Decided once at drag start and kept until the drag ends, so a gesture never switches
        // targets midway; equal deltas go to parentScroll.
        isHorizontalMove = Mathf.Abs(eventData.delta.x) > Mathf.Abs(eventData.delta.y);
        if (isHorizontalMove)
        {
            base.OnBeginDrag(eventData);
        }
        else
        {
            parentScroll.OnBeginDrag(eventData);
        }
    }
    public override void OnDrag(PointerEventData eventData)
    {

        if (isHorizontalMove)
        {
            base.OnDrag(eventData);
        }
        else
        {
            parentScroll.OnDrag(eventData);
        }
    }
    public override void OnEndDrag(PointerEventData eventData)
    {
        if (isHorizontalMove)
        {
            base.OnEndDrag(eventData);
        }
        else
        {
            parentScroll.OnEndDrag(eventData);
        }

    }
}
