/*
 * Reads and lazily initialises three kinds of date in Unity PlayerPrefs: the first launch, the
 * last cache clear, and a date for each texture item. Each getter writes a default when its key is
 * missing and then parses the stored string, so the first read both creates and returns the value.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace DigitalColoring
{
    /// <summary>
    /// Dates are stored as strings written with DateTime.ToString and read back with
    /// Convert.ToDateTime, both in the invariant culture, so a change of locale between runs reads
    /// the same date.
    /// </summary>
    public class PlayerPrefsManager : BaseManager
    {
        private const string applicationFirstLaunchDateKey = "ApplicationFirstLaunchDate";
        private const string lastClearCacheDateKey = "LastClearCacheDate";
        /// <summary>
        /// Filled with the texture info name, so each item gets its own key, made of
        /// TextureItemDate_ followed by the name.
        /// </summary>
        private const string textureItemDateKey = "TextureItemDate_{0}";

        public PlayerPrefsManager(GlobalControl globalControl) : base(globalControl)
        {
        }

        public override void Awake()
        {
        }

        public override void Start()
        {
        }

        public override void Update()
        {
        }

        /// <summary>
        /// 获取程序第一次启动时间
        /// </summary>
        /// <returns></returns>
        public DateTime GetApplicationFirstLaunchDate()
        {
            if (!PlayerPrefs.HasKey(applicationFirstLaunchDateKey))
            {
                PlayerPrefs.SetString(applicationFirstLaunchDateKey, DateTime.Now.ToString(CultureInfo.InvariantCulture));
            }
            // Returns the value parsed back from the stored string, so even the first call drops
            // fractions of a second.
            return Convert.ToDateTime(PlayerPrefs.GetString(applicationFirstLaunchDateKey), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 获取上一次清除缓存日期
        /// </summary>
        /// <returns></returns>
        public DateTime GetLastClearCacheDate()
        {
            if (!PlayerPrefs.HasKey(lastClearCacheDateKey))
            {
                // Defaults to one day before now, so on a first launch any server clear date later
                // than that triggers a cache clear in GlobalControl.
                PlayerPrefs.SetString(lastClearCacheDateKey, DateTime.Now.AddDays(-1).ToString(CultureInfo.InvariantCulture));
            }
            return Convert.ToDateTime(PlayerPrefs.GetString(lastClearCacheDateKey), CultureInfo.InvariantCulture);
        }

        public void SetLastClearCacheDate(DateTime dateTime)
        {
            PlayerPrefs.SetString(lastClearCacheDateKey, dateTime.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// 获取TextureItem的更新模型的日期，用于记录某个模型是否是一直解锁的
        /// </summary>
        /// <param name="textureInfoName"></param>
        /// <returns></returns>
        public DateTime GetTextureItemDate(string textureInfoName)
        {
            string textureItemDateStr = string.Format(textureItemDateKey, textureInfoName);
            if (!PlayerPrefs.HasKey(textureItemDateStr))
            {
                PlayerPrefs.SetString(textureItemDateStr, DateTime.Now.ToString(CultureInfo.InvariantCulture));
            }
            return Convert.ToDateTime(PlayerPrefs.GetString(textureItemDateStr), CultureInfo.InvariantCulture);
        }

    }
}
