/*
 * Asks AdsManager for a type-1 rewarded video and hides itself by playing an animation. The reward
 * does not come back through this class.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DigitalColoring
{
    /// <summary>
    /// 看视频解锁图片的弹窗(SelectionPanel的ad_window)。奖励由Android端回调GlobalControl.UnlockItem或FakeUnlock。
    /// </summary>
    public class WatchVideoPopup : MonoBehaviour
    {
        /// <summary>
        /// 要解锁图片的预览
        /// </summary>
        public RawImage image;
        public Animator animator;
        public bool isShowing;

        /// <summary>
        /// 看视频(类型1：解锁图片)
        /// </summary>
        public void WatchVideo()
        {
            AdsManager.WatchVideo(1);
        }

        public void CloseButtonClick()
        {
            // This state name has to exist in the Animator's controller for the hide animation to
            // play.
            animator.Play("WatchVedioPopup_hide");
            isShowing = false;
        }
    }
}
