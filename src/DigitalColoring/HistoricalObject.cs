using System.Collections.Generic;
using UnityEngine;

namespace DigitalColoring
{
    /// <summary>
    /// 历史涂鸦对象
    /// </summary>
    public class HistoricalObject
    {
        public HistoricalObject() { }
        /// <summary>
        /// New records start with 3 hints and an empty history; progress and storage time stay null
        /// until they are set.
        /// </summary>
        public HistoricalObject(string albumName, string textureInfoName, string textureInfoFolderName, bool isPureVector, bool isColorful)
        {
            AlbumName = albumName;
            TextureInfoName = textureInfoName;
            TextureInfoFolderName = textureInfoFolderName;
            NumberOfPrompts = 3;
            List_HistoricalColoring = new List<int>();
            IsPureVector = isPureVector;
            IsColorful = isColorful;
        }
        /// <summary>
        /// 专辑名称
        /// </summary>
        public string AlbumName { get; private set; }
        /// <summary>
        /// 素材名称
        /// </summary>
        public string TextureInfoName { get; private set; }
        /// <summary>
        /// TextureInfo所在文件夹名
        /// </summary>
        public string TextureInfoFolderName { get; private set; }
        /// <summary>
        /// 涂鸦进度
        /// </summary>
        public string ColoringProgress { get; private set; }
        /// <summary>
        /// 提示剩余次数
        /// </summary>
        public int NumberOfPrompts { get; private set; }
        /// <summary>
        /// 存储时间
        /// </summary>
        public string StorageTime { get; private set; }
        /// <summary>
        /// 历史撤销涂色步骤
        /// </summary>
        public List<int> List_HistoricalColoring { get; private set; }
        /// <summary>
        /// 是否是矢量图
        /// </summary>
        public bool IsPureVector { get; private set; }
        /// <summary>
        /// 是否有彩色图
        /// </summary>
        public bool IsColorful { get; private set; }
        /// <summary>
        /// 设置进度
        /// </summary>
        /// <param name="value"></param>
        public void SetColoringProgress(string value)
        {
            ColoringProgress = value;
        }
        /// <summary>
        /// 设置数量
        /// </summary>
        /// <param name="number"></param>
        public void SetNumberOfPrompts(int number)
        {
            // Negative counts are stored as 0.
            NumberOfPrompts = number >= 0 ? number : 0;
        }
        /// <summary>
        /// 更新存储时间
        /// </summary>
        public void UpdateStorageTime()
        {
            // Uses the local time in the invariant culture's format, so the text reads back the
            // same whatever the device settings.
            StorageTime = System.DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// 设置是否是矢量图
        /// </summary>
        /// <param name="isPureVector"></param>
        public void SetIsPureVector(bool isPureVector)
        {
            IsPureVector = isPureVector;
        }
        /// <summary>
        /// 设置是否有彩色图
        /// </summary>
        /// <param name="isColorful"></param>
        public void SetIsColorful(bool isColorful)
        {
            IsColorful = isColorful;
        }
    }
}
