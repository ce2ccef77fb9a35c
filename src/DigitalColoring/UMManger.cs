/*
 * Reports a device label: the lowercased Android build brand, or on iOS a choice of iPhone or iPad
 * by screen aspect ratio, or an empty string elsewhere.
 */
using UnityEngine;

namespace DigitalColoring
{
    public class UMManger : BaseManager
    {
        public UMManger(GlobalControl globalControl) : base(globalControl)
        {
        }

        public override void Awake()
        {
            base.Awake();
        }

        public override void Start()
        {
            base.Start();
        }

        public override void Update()
        {
            base.Update();
        }
        string GetChannel()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaClass androidJavaClass = new AndroidJavaClass("android.os.Build");

                return androidJavaClass.GetStatic<string>("BRAND").ToLower();
            }
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // A 1125x2436 portrait screen gives about 2.17, so iPhone, and 1536x2048 gives
                // 1.33, so iPad. In landscape the ratio falls below 1, so iPad is returned.
                if ((float)Screen.height / Screen.width >= 1.5)
                    return "iPhone";
                else
                    return "iPad";
            }
            return string.Empty;
        }    
    }
}
