/*
 * Starts ads per scene: the library scene prepares interstitial and reward-video ads and removes
 * the banner, while the 2D and 3D scenes add a banner.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AdsInit : MonoBehaviour
{
    /// <summary>
    /// Static, so it survives scene loads; the extra video load before the others runs only on the
    /// first library visit.
    /// </summary>
    private static bool isFirst = false;
    // Start is called before the first frame update
    void Start()
    {
        Scene currentScene = SceneManager.GetActiveScene();
        if (currentScene.name == "LibraryScene")
        {
            if (!isFirst)
            {
                AdsManager.LoadingVideo();
                isFirst = true;
            }
            AdsManager.InitIntl();
            AdsManager.LoadingVideo();
            AdsManager.DestroyAd();
        }
        else if (SceneManager.GetActiveScene().name == "2DScene"|| SceneManager.GetActiveScene().name == "3DScene")
        {
            AdsManager.InitBanner();
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
