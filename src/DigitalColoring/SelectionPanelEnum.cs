/*
 * Holds two sub-page states, and Main, as value 0, is the default.
 */
namespace DigitalColoring
{
    /// <summary>
    /// 选择界面的两个子页面：专辑列表(Main)和单个专辑的全部图片(All)
    /// </summary>
    public enum SelectionPanelEnum
    {
        Main,
        All
    }
}
