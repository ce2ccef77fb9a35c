/*
 * Caches its own Image, so Init must be called before SetImage or the cached field is still null.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// SubScroll中循环使用的图片子项
/// </summary>
public class ScrollItem : MonoBehaviour
{
    private Image image;

    public void Init()
    {
        image = GetComponent<Image>();
    }

    public void SetImage(Sprite sprite)
    {
        image.sprite = sprite;
    }
}
