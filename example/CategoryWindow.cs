using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The larger app's part of the pixel-art category window (LibraryScene), which is not here: it fills each
// SubScroll_Vert page with its pictures (named blank sprites), gives the global VHScrollRect row its list, and turns
// the page view to a tab's page when the tab is clicked.
public class CategoryWindow : MonoBehaviour
{
    public ScrollRect pages;
    public ScrollItem item;
    public VHScrollRect row;
    public ScrollRect list;

    private void Start()
    {
        for (int i = 0; i < pages.content.childCount; i++)
        {
            Transform page = pages.content.GetChild(i);
            page.GetComponent<SubScroll_Vert>().Init(Enumerable.Range(0, 10).Select(n => new Sprite { name = page.name + "_" + n }).ToList(), 20, item, 1920);
            float position = i / (pages.content.childCount - 1f);
            AllCatWindow.instance.btnScroll.content.GetChild(i).GetComponent<Button>().onClick.AddListener(() => pages.horizontalNormalizedPosition = position);
        }
        row.parentScroll = list;
    }
}
