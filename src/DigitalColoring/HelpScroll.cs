/*
 * Makes a horizontal ScrollRect page through the content's children, which sit evenly over the
 * 0..1 normalized range. A drag records where it started and stops any easing. On release the page
 * moves by at most one if the drag was long enough. LateUpdate then eases toward that page until
 * it snaps.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
namespace DigitalColoring
{
    public class HelpScroll : ScrollRect
    {
        private bool isSlide;
        private float lastHorizontalNormalizedPosition;
        public int CurrentPage { get; private set; }
        public HelpScroll():base()
        {

        }
        public void Show()
        {
            CurrentPage = 0;
            horizontalNormalizedPosition = 0;
        }
        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);
            isSlide = false;
            //保留上次的水平位置
            lastHorizontalNormalizedPosition = horizontalNormalizedPosition;
        }
        public override void OnEndDrag(PointerEventData eventData)
        {
            base.OnEndDrag(eventData);
            // Positive means toward later pages. The threshold is a fifth of the page spacing:
            // with 5 children the spacing is 0.25, so a move of 0.05 or more turns the page, and
            // the index stays within 0..childCount-1.
            float slideArg = horizontalNormalizedPosition - lastHorizontalNormalizedPosition;
            if(slideArg>0)
            {
                if (Mathf.Abs(slideArg) >=  1f / (content.childCount - 1) * 1f / 5)
                {
                    CurrentPage = Mathf.Min(CurrentPage + 1, content.childCount - 1);
                }
            }
            else if (slideArg < 0)
            {
                if (Mathf.Abs(slideArg) >= 1f / (content.childCount - 1)* 1f / 5)
                {
                    CurrentPage = Mathf.Max(CurrentPage - 1, 0);
                }
            }
            isSlide = true;
        }

        //修改水平位置
        protected override void LateUpdate()
        {
            base.LateUpdate();
            if (isSlide)
            {
                float target = CurrentPage == 0 ? 0 : CurrentPage * 1f / (content.childCount - 1);
                horizontalNormalizedPosition = Mathf.Lerp(horizontalNormalizedPosition, target, 0.1f);
                // Lerp by 0.1 only approaches the target, so the position snaps once it is within
                // a tenth of the spacing (0.025 with 5 children) and the easing ends.
                if (Mathf.Abs(horizontalNormalizedPosition - target) < 1f / (content.childCount - 1) / 10f)
                {
                    horizontalNormalizedPosition = target;
                    isSlide = false;
                }
            }
        }
    }
}
