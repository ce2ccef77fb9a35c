/*
 * Provides a ScrollRect that works in two roles for nested scrolling: a parent, which scrolls
 * along one axis, and children, which scroll along the other. A child decides at drag start, from
 * which axis the pointer moved more, whether to scroll itself or forward begin, drag and end to
 * its parent. In the All view the parent pages horizontally: OnEndDrag picks the next or previous
 * page from the drift since the drag began, and LateUpdate eases toward that page while mirroring
 * the position onto a separate button scroll view. Both roles report every frame through injected
 * callbacks, and SetAsParent or SetAsChildren must be called before dragging starts.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DigitalColoring
{
    /// <summary>
    /// 水平和垂直的不可循环滚动视图
    /// </summary>
    public class VHScrollRect : ScrollRect
    {
        #region 公开对象
        /// <summary>
        /// 当前滚动翻页到的索引(滚动视图不是父物体使用)
        ///<para>滚动视图是父物体使用请配合有btn_scroll的BtnScrollRect使用</para>
        /// </summary>
        public int CurrentPage { get; private set; }
        #endregion

        #region 私有对象
        /// <summary>
        /// 该脚本挂载的滚动视图是不是父物体
        /// </summary>
        private bool isParent;
        /// <summary>
        /// 什么滚动视图
        /// </summary>
        private SelectionPanelEnum panelEnum;
        /// <summary>
        /// 该滚动视图是否是水平滚动(仅在isParent为true时使用)
        /// </summary>
        private bool isHorizontal;
        /// <summary>
        /// 注入的是不是altas_Parent滚动视图的回调
        /// </summary>
        private System.Action<SelectionPanelEnum> scroll_AlbumParentDragEvent;
        /// <summary>
        /// 看滚动视图是否在拖拽
        /// <para>父物体用</para>
        /// <para>子物体时为true</para>
        /// </summary>
        private bool isDrag;
        /// <summary>
        /// 是否需要滑动
        /// <para>父物体是all时使用</para>
        /// </summary>
        private bool isSlide;
        /// <summary>
        /// 滚动前的滚动条值
        /// <para>父物体是all时使用</para>
        /// </summary>
        private float lastHorizontalNormalizedPosition;
        /// <summary>
        /// 翻页滚动视图(仅在isParent为true时使用)
        /// </summary>
        private ScrollRect btnScroll;

        /// <summary>
        /// 滚动视图的父滚动视图
        /// <para>(仅在isParent为false时使用)</para>
        /// </summary>
        private VHScrollRect scroll_Parent;
        /// <summary>
        /// 注入的是不是altas_Parent滚动视图的回调
        /// </summary>
        private System.Action<SelectionPanelEnum> scroll_AlbumChildrenDragEvent;
        /// <summary>
        /// 是否是自己的滚动
        /// <para>(仅在isParent为false时使用)</para>
        /// </summary>
        private bool isSelf;
        #endregion

        #region 私有方法

        protected override void Awake()
        {
            base.Awake();
        }
        protected override void Start()
        {
            base.Start();
        }
        /// <summary>
        /// Update()之后，正确的时机来执行滚动条滚动
        /// <para>
        /// Canvas会在第一次Update前，重算一次布局，但是如果你在Start方法
        /// 中还是拿不到正确的数据需要在LateUpdate中处理
        /// </para>
        /// </summary>
        protected override void LateUpdate()
        {
            // Runs after the base update so that layout and velocity are already settled for this
            // frame.
            base.LateUpdate();
            if (this.isParent)
            {
                switch (this.panelEnum)
                {
                    case SelectionPanelEnum.Main:
                        // The parent callback is called without a null check, so
                        // InjectScroll_ParentDragEvent must be called before the first LateUpdate
                        // of a parent. It fires every frame while no drag is active.
                        if (this.isDrag == false)
                            this.scroll_AlbumParentDragEvent(this.panelEnum);
                        break;
                    case SelectionPanelEnum.All:
                        if (this.isSlide)
                        {
                            // Page i of n children maps to i / (n - 1). For example, with 5 pages,
                            // page 2 gives 2 / 4 = 0.5. The page-0 guard keeps a single child from
                            // dividing zero by zero.
                            float factor = this.CurrentPage == 0 ? 0 : this.CurrentPage * 1f / (content.childCount - 1) * 1f;
                            // Moves 10% of the remaining distance each frame, giving an ease-out
                            // toward the target page.
                            this.horizontalNormalizedPosition = Mathf.Lerp(this.horizontalNormalizedPosition, factor, 0.1f);
                            // Snaps once within a tenth of one page step: with 5 pages that is 1 /
                            // 4 / 10 = 0.025. With one child, 1f / 0 is positive infinity, so it
                            // snaps on the first frame.
                            if (Mathf.Abs(this.horizontalNormalizedPosition - factor) < 1f / (content.childCount - 1) * 1f / 10f)
                            {
                                this.horizontalNormalizedPosition = factor;
                                this.isSlide = false;
                            }
                            // Keeps the button scroll view at the same normalized position as this
                            // parent, so the two stay aligned while sliding.
                            this.btnScroll.horizontalNormalizedPosition = this.horizontalNormalizedPosition;
                        }
                        else
                        {
                            if (this.isDrag == false)
                                this.scroll_AlbumParentDragEvent(this.panelEnum);
                        }
                        break;
                }
            }
            else
            {
                // Any child velocity below a magnitude of 888 is zeroed each frame, so inertia
                // continues only after fast flicks.
                if (this.velocity.magnitude < 888f)
                    this.velocity = Vector2.zero; //速度为0
                // Unlike the parent callback, the child callback is optional and is checked for
                // null.
                if (this.scroll_AlbumChildrenDragEvent != null)
                    this.scroll_AlbumChildrenDragEvent(this.panelEnum);
            }
        }
        #endregion

        #region 公开方法
        /// <summary>
        /// 设置该滚动视图为父滚动视图
        /// </summary>
        /// <param name="panelEnum">目前的枚举状态</param>
        /// <param name="isHorizontal">是否水平滚动视图</param>
        public void SetAsParent(SelectionPanelEnum panelEnum, bool isHorizontal)
        {
            this.isParent = true;
            this.panelEnum = panelEnum;
            this.isHorizontal = isHorizontal;
            // A parent scrolls on one axis only; its children take the other axis in
            // SetAsChildren.
            this.horizontal = isHorizontal;
            this.vertical = !isHorizontal;
        }
        /// <summary>
        /// 作为父滚动视图设置滚动视图滚动的回调(isParent == true)
        /// </summary>
        public void InjectScroll_ParentDragEvent(System.Action<SelectionPanelEnum> action)
        {
            this.scroll_AlbumParentDragEvent = action;
        }
        /// <summary>
        /// 翻页到指定content页
        /// <para>(仅在isParent时)</para>
        /// </summary>
        public void SlideToPage(VHScrollRect children, bool slide = true)
        {
            // Finds the given child's index under content. If the child is not found, CurrentPage
            // stays unchanged.
            for (int i = 0; i < content.childCount; i++)
            {
                if (content.GetChild(i).GetComponent<VHScrollRect>().Equals(children))
                {
                    this.CurrentPage = i;
                    break;
                }
            }
            // Animated paging is left to LateUpdate. An instant jump sets both scroll views
            // directly and clicks that page's button, which needs SetBtn_Scroll to have been
            // called first.
            if (slide)
                this.isSlide = true;
            else
            {
                float factor = this.CurrentPage == 0 ? 0 : this.CurrentPage * 1f / (content.childCount - 1) * 1f;
                this.horizontalNormalizedPosition = factor;
                this.btnScroll.horizontalNormalizedPosition = this.horizontalNormalizedPosition;
                this.isSlide = false;
                btnScroll.content.GetChild(this.CurrentPage).GetComponent<Button>().onClick.Invoke();
            }
        }
        /// <summary>
        /// 滚动条(isParent == true)
        /// </summary>
        /// <param name="scrollRect"></param>
        public void SetBtn_Scroll(ScrollRect scrollRect)
        {
            this.btnScroll = scrollRect;
        }

        /// <summary>
        /// 设置该滚动视图为子滚动视图
        /// </summary>
        /// <param name="panelEnum">目前的枚举状态</param>
        /// <param name="scroll_Parent">父滚动视图</param>
        public void SetAsChildren(SelectionPanelEnum panelEnum, VHScrollRect scroll_Parent)
        {
            this.isParent = false;
            this.panelEnum = panelEnum;
            this.scroll_Parent = scroll_Parent;
            // Reads the parent's axis, so SetAsParent must run on the parent before this call.
            this.isHorizontal = !scroll_Parent.isHorizontal;

            this.horizontal = this.isHorizontal;
            this.vertical = !this.isHorizontal;
        }
        /// <summary>
        /// 作为父滚动视图设置滚动视图滚动的回调(isParent == false)
        /// </summary>
        public void InjectScroll_ChildrenDragEvent(System.Action<SelectionPanelEnum> action)
        {
            this.scroll_AlbumChildrenDragEvent = action;
        }
        #endregion

        #region UnityUI事件系统的 开始拖拽
        /// <summary>
        /// Unity事件系统 开始拖拽
        /// </summary>
        /// <param name="eventData"></param>
        public override void OnBeginDrag(PointerEventData eventData)
        {
            if (this.isParent)
            {
                base.OnBeginDrag(eventData);
                // In the All view, dragging cancels any slide under way and records the start
                // position; OnEndDrag uses it to measure the drift.
                if (this.panelEnum == SelectionPanelEnum.All)
                {
                    this.isSlide = false;
                    this.lastHorizontalNormalizedPosition = this.horizontalNormalizedPosition;
                }
                // While isDrag is true, LateUpdate stops calling the parent callback.
                this.isDrag = true;
            }
            else
            {
                //不仅水平滑动嵌套可以使用用来确定是否要滚动自己/内部还是父
                this.isSelf = !this.isHorizontal ? Mathf.Abs(eventData.delta.x) < Mathf.Abs(eventData.delta.y)
                    : Mathf.Abs(eventData.delta.x) > Mathf.Abs(eventData.delta.y);

                // The dominant axis of the first drag delta decides ownership for the whole
                // gesture. For a vertical child, a delta of (3, 10) keeps the drag on the child,
                // while (10, 3) passes it to the parent.
                if (this.isSelf)
                {
                    //初始化自己的速度PointerEventData类型是当前拖动的速度
                    base.OnBeginDrag(eventData);
                }
                else
                {
                    //初始化父视图的速度
                    this.scroll_Parent.OnBeginDrag(eventData);
                }
            }
        }
        #endregion

        #region UnityUI事件系统的拖拽
        /// <summary>
        /// Unity事件系统 拖拽
        /// <para>最大滑动范围是content超出滚动内部容器自己内部的范围才能产生滚动</para>
        /// </summary>
        /// <param name="eventData"></param>
        public override void OnDrag(PointerEventData eventData)
        {
            if (this.isParent)
                base.OnDrag(eventData);
            else
            {
                // Uses the owner chosen in OnBeginDrag, so a gesture never switches between child
                // and parent partway through.
                if (this.isSelf)
                {
                    base.OnDrag(eventData);
                }
                else
                {
                    this.scroll_Parent.OnDrag(eventData);
                }
            }
        }
        #endregion

        #region UnityUI事件系统的 结束拖拽
        /// <summary>
        /// Unity事件系统 结束拖拽
        /// </summary>
        /// <param name="eventData"></param>
        public override void OnEndDrag(PointerEventData eventData)
        {
            if (this.isParent)
            {
                base.OnEndDrag(eventData);
                if (this.panelEnum == SelectionPanelEnum.All)
                {
                    // Turns the page when the drift is at least a fifth of one page step. With 5
                    // pages the step is 0.25 and the threshold 0.05: from 0.25, ending at 0.31
                    // moves to page 2, but ending at 0.29 stays on page 1.
                    if (this.horizontalNormalizedPosition - this.lastHorizontalNormalizedPosition > 0
                    && Mathf.Abs(this.horizontalNormalizedPosition - this.lastHorizontalNormalizedPosition) >= 1f / (content.childCount - 1) * 1f / 5f)
                    {
                        // Clamped so the page never goes past the last child, or below 0 in the
                        // branch after.
                        this.CurrentPage = Mathf.Min(this.CurrentPage + 1, content.childCount - 1);
                    }
                    else if (this.horizontalNormalizedPosition - this.lastHorizontalNormalizedPosition < 0
                    && Mathf.Abs(this.horizontalNormalizedPosition - this.lastHorizontalNormalizedPosition) >= 1f / (content.childCount - 1) * 1f / 5f)
                    {
                        this.CurrentPage = Mathf.Max(this.CurrentPage - 1, 0);
                    }
                    // Clicks the current page's button even when the page did not change, which
                    // lets its handler re-centre the view.
                    btnScroll.content.GetChild(this.CurrentPage).GetComponent<Button>().onClick.Invoke();
                }
                this.isDrag = false;
            }
            else
            {
                // Ends the drag on whichever view OnBeginDrag chose, so the parent's isDrag and
                // page logic run for forwarded gestures.
                if (this.isSelf)
                {
                    base.OnEndDrag(eventData);
                }
                else
                {
                    this.scroll_Parent.OnEndDrag(eventData);
                }
            }
        }
        #endregion
    }
}
