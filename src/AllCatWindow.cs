/*
 * Stores the most recently awoken instance in a static field, so other scripts can reach
 * btnScroll.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 全部分类窗口，btnScroll是分类的翻页按钮滚动视图
/// </summary>
public class AllCatWindow : MonoBehaviour
{
    public static AllCatWindow instance;
    public ScrollRect btnScroll;

    private void Awake()
    {
        instance = this;
    }
}
