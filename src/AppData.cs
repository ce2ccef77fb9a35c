/*
 * Reads and writes the settings straight through PlayerPrefs on every access and holds no state of
 * its own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 保存在PlayerPrefs中的应用数据
/// </summary>
public static class AppData
{
    private const string soundsEnabledKey = "SoundsEnabled";
    private const string unlockedImagesKey = "UnlockedImages";

    /// <summary>
    /// 声音开关，默认打开
    /// </summary>
    public static bool SoundsEnabled
    {
        get { return PlayerPrefs.GetInt(soundsEnabledKey, 1) == 1; }
        set { PlayerPrefs.SetInt(soundsEnabledKey, value ? 1 : 0); }
    }

    /// <summary>
    /// 看视频解锁的图片名称，每次读取都是新的列表，修改后要赋值回来才会保存
    /// </summary>
    public static List<string> UnlockedImages
    {
        // RemoveEmptyEntries makes an unset or empty key give an empty list rather than a list
        // with one empty name.
        get { return new List<string>(PlayerPrefs.GetString(unlockedImagesKey).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)); }
        // Joined with commas to match the getter's split, so the list [a, b] is stored as "a,b".
        set { PlayerPrefs.SetString(unlockedImagesKey, string.Join(",", value)); }
    }

    /// <summary>
    /// 去广告的购买记录由应用商店写入，这里没有商店，所以始终是未购买
    /// </summary>
    public static bool NoAds
    {
        get { return false; }
    }
}
