/*
 * Bridges Unity to the Android activity for banner, interstitial and reward-video ads. Each public
 * method first returns if MainManager.Instance.isFirstDate is set. It then reads one type field on
 * MainManager (bannerType, initIntlType or rewardVideoType) and, for 1 or 2, calls one of two Java
 * methods on UnityPlayer.currentActivity; any other value makes the call do nothing. Banner add
 * and destroy share bannerType, interstitial init and show share initIntlType, and video load and
 * watch share rewardVideoType, so each pair targets the same Java-side set. Two methods also log a
 * Umeng analytics event.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 广告管理
/// </summary>
class AdsManager
{
    /// <summary>
    /// 初始化Banner
    /// </summary>
    public static void InitBanner()
    {
        // Every public method starts with this check, so while isFirstDate is true no Java call
        // and no analytics event is made.
        if (MainManager.Instance.isFirstDate)
            return;

        // Types 1 and 2 pick between two Java method sets; the string names passed to Call must
        // match the activity's methods exactly as spelled here.
        if(MainManager.Instance.bannerType==1)
        {
            // The using blocks dispose the Java references after each call, so a fresh class and
            // activity handle are fetched every time.
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))  //获取java中的用户类，这与unity官方文档中调用java插件所写代码是一样的  
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))  //获取java中当前运行的Activity  
                {
                    // The argument 1 is passed as is, and nothing is read back, since the
                    // non-generic Call returns nothing.
                    jo.Call("AddBannerAds", new object[] { 1 });
                }
            }
        }
        else if(MainManager.Instance.bannerType == 2)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))  //获取java中的用户类，这与unity官方文档中调用java插件所写代码是一样的  
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))  //获取java中当前运行的Activity  
                {
                    jo.Call("AddBannerAdsGDT", new object[] { 1 });
                }
            }
        }
       
    }
    /// <summary>
    /// 初始化插屏
    /// </summary>
    public static void InitIntl()
    {
        if (MainManager.Instance.isFirstDate)
            return;
        // Reads initIntlType, the same field SHowIntl uses, so the show call goes to the same set
        // this one initialised.
        if (MainManager.Instance.initIntlType == 1)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))  //获取java中的用户类，这与unity官方文档中调用java插件所写代码是一样的  
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))  //获取java中当前运行的Activity  
                {
                    jo.Call("InitIntAds", new object[] { 1 });
                }
            }
        }
        else if (MainManager.Instance.initIntlType == 2)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))  //获取java中的用户类，这与unity官方文档中调用java插件所写代码是一样的  
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))  //获取java中当前运行的Activity  
                {
                    jo.Call("InitIntAdsGDT", new object[] { 1 });
                }
            }
        }
    }
    /// <summary>
    /// 显示插屏
    /// </summary>
    public static void SHowIntl(string msg)
    {
        if (MainManager.Instance.isFirstDate)
            return;
        // The event, tagged with msg, is logged before the type check, so it is recorded even when
        // initIntlType is neither 1 nor 2.
        Umeng.Analytics.Event("ShowIntlAds", msg);
        if (MainManager.Instance.initIntlType == 1)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))  //获取java中的用户类，这与unity官方文档中调用java插件所写代码是一样的  
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))  //获取java中当前运行的Activity  
                {
                    jo.Call("ShowInt", new object[] { 1 });
                }
            }
        }
        else if (MainManager.Instance.initIntlType == 2)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))  //获取java中的用户类，这与unity官方文档中调用java插件所写代码是一样的  
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))  //获取java中当前运行的Activity  
                {
                    jo.Call("ShowIntGDT", new object[] { 1 });
                }
            }
        }
    }
    /// <summary>
    /// 销毁Banner
    /// </summary>
    public static void DestroyAd()
    {
        if (MainManager.Instance.isFirstDate)
            return;
        // Logged before the type check, so it appears even when bannerType selects no Java method.
        Debug.Log("unityadmob:关掉广告");
        // Uses bannerType like InitBanner, so the destroy goes to the same set that added the
        // banner.
        if (MainManager.Instance.bannerType == 1)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))  //获取java中的用户类，这与unity官方文档中调用java插件所写代码是一样的  
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))  //获取java中当前运行的Activity  
                {
                    jo.Call("DestoryAds", new object[] { 1 });
                }
            }
        }
        else if (MainManager.Instance.bannerType == 2)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))  //获取java中的用户类，这与unity官方文档中调用java插件所写代码是一样的  
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))  //获取java中当前运行的Activity  
                {
                    jo.Call("DestoryAdsGDT", new object[] { 1 });
                }
            }
        }
    }
    /// <summary>
    /// 加载视频
    /// </summary>
    public static void LoadingVideo()
    {
        if (MainManager.Instance.isFirstDate)
            return;
        // Uses rewardVideoType, the field WatchVideo also reads, so a video is prepared by the
        // same set that will show it.
        if (MainManager.Instance.rewardVideoType == 1)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))  //获取java中的用户类，这与unity官方文档中调用java插件所写代码是一样的  
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))  //获取java中当前运行的Activity  
                {
                    jo.Call("InitRewardVideo", new object[] { 1 });
                }
            }
        }
        else if (MainManager.Instance.rewardVideoType == 2)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))  //获取java中的用户类，这与unity官方文档中调用java插件所写代码是一样的  
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))  //获取java中当前运行的Activity  
                {
                    jo.Call("InitRewardVideoGDT", new object[] { 1 });
                }
            }
        }
    }
    /// <summary>
    /// 看视频
    /// </summary>
    /// <param name="type">1换背景2换工具</param>
    public static void WatchVideo(int type)
    {
        if (MainManager.Instance.isFirstDate)
            return;
        // Any type other than 1, including 0 or negative values, is logged as WatchVideoTool.
        if(type==1)
            Umeng.Analytics.Event("WatchVideoImage");
        else
            Umeng.Analytics.Event("WatchVideoTool");
        if (MainManager.Instance.rewardVideoType == 1)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))  //获取java中的用户类，这与unity官方文档中调用java插件所写代码是一样的  
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))  //获取java中当前运行的Activity  
                {
                    // Unlike the other calls, the caller's type is forwarded to Java instead of
                    // the constant 1.
                    jo.Call("showRewardVideo", new object[] { type });
                }
            }
        }
        else if (MainManager.Instance.rewardVideoType == 2)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))  //获取java中的用户类，这与unity官方文档中调用java插件所写代码是一样的  
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))  //获取java中当前运行的Activity  
                {
                    jo.Call("showRewardVideoGDT", new object[] { type });
                }
            }
        }
    }
}
