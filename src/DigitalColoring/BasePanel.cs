/*
 * Gives each panel a show, cover and hide cycle kept only in its CanvasGroup's alpha and
 * blocksRaycasts. PanelInit must run before a subclass touches globalControl or uIManager, which
 * stay null until then. Both pausing and exiting call RecyclingResources, so subclasses free their
 * resources in one override.
 */
using UnityEngine;

namespace DigitalColoring
{
    /// <summary>
    /// UI界面基类。面板的状态放在自己的CanvasGroup上：alpha为0是隐藏，blocksRaycasts为false是被盖住；
    /// 离开面板(退出或暂停)时回收资源。返回键在Update中交给GoBack，由各面板自己判断是否是当前显示的面板。
    /// </summary>
    public class BasePanel : MonoBehaviour
    {
        protected GlobalControl globalControl;
        protected UIManager uIManager;
        protected CanvasGroup canvasGroup;

        public void PanelInit(GlobalControl globalControl, UIManager uIManager)
        {
            this.globalControl = globalControl;
            this.uIManager = uIManager;
        }

        public virtual void Awake()
        {
            // Every lifecycle method below uses this cached group, so the panel's object needs a
            // CanvasGroup.
            canvasGroup = GetComponent<CanvasGroup>();
        }

        public virtual void Start()
        {
        }

        public virtual void Update()
        {
            //返回键(Android的返回按钮)
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Every active panel gets the key in the same frame, so each GoBack override has
                // to check that its own panel is the one showing.
                GoBack();
            }
        }

        //页面进入：显示并接收输入
        public virtual void OnEnter()
        {
            canvasGroup.alpha = 1;
            canvasGroup.blocksRaycasts = true;
        }

        //页面暂停：被新的面板盖住，不再接收输入
        public virtual void OnPause()
        {
            // Alpha is left unchanged, so a paused panel stays visible under the panel that covers
            // it.
            canvasGroup.blocksRaycasts = false;
            RecyclingResources();
        }

        //页面继续
        public virtual void OnResume()
        {
            // Only input comes back here; anything freed by RecyclingResources during the pause is
            // not reloaded.
            canvasGroup.blocksRaycasts = true;
        }

        //页面退出：隐藏
        public virtual void OnExit()
        {
            canvasGroup.alpha = 0;
            canvasGroup.blocksRaycasts = false;
            RecyclingResources();
        }

        //回收资源
        public virtual void RecyclingResources()
        {
        }

        //返回
        public virtual void GoBack()
        {
        }
    }
}
