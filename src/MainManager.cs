/*
 * Keeps one manager alive across scene loads, works out at wake time whether today is the first
 * launch day, and loads the library scene on request.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 整个应用的管理器，切换场景时保留。广告的类型在场景中设置。
/// </summary>
public class MainManager : MonoBehaviour
{
    public static MainManager Instance { get; private set; }

    /// <summary>
    /// 第一天不显示广告：第一次启动的那一天
    /// </summary>
    public bool isFirstDate;
    public int bannerType;
    public int initIntlType;
    public int rewardVideoType;

    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
        // Compares calendar dates only, so any launch on the same day as the first launch counts
        // as the first day.
        isFirstDate = new DigitalColoring.PlayerPrefsManager(null).GetApplicationFirstLaunchDate().Date == System.DateTime.Today;
    }

    /// <summary>
    /// 进入像素画
    /// </summary>
    public void ButtonToPixelArt()
    {
        SceneManager.LoadScene("LibraryScene");
    }
}
