/*
 * Manages screens as a stack whose top panel is the active one. Pushing pauses the current top
 * before the new panel enters, and popping exits the top and resumes the one beneath. Each panel
 * type is instantiated once, on its first push, from Resources/UIPanelPrefabs under the type's
 * name, then reused from the dictionary. Awake opens the selection panel as the first screen.
 */
using DigitalColoring;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
namespace DigitalColoring
{
    public class UIManager : BaseManager
    {
        /// <summary>
        /// UI 栈
        /// </summary>
        Stack<BasePanel> uiPanelStack;

        //存储需要出现的Panel 实例
        Dictionary<PanelType, BasePanel> uiPanelDict;
        public UIManager(GlobalControl globalControl) : base(globalControl)
        {
            uiPanelStack = new Stack<BasePanel>();
            uiPanelDict = new Dictionary<PanelType, BasePanel>();
        }

        public override void Awake()
        {
            base.Awake();
            PushPanel(PanelType.SelectionPanel);
        }

        public override void Start()
        {
            base.Start();
        }

        public override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// 将UI界面的实例push 进 UI栈
        /// </summary>
        /// <param name="panelType"></param>
        public void PushPanel(PanelType panelType)
        {
            if (uiPanelStack.Count > 0)
            {
                BasePanel topPanel = uiPanelStack.Peek();
                topPanel.OnPause();
            }
            if (!uiPanelDict.ContainsKey(panelType))
            {
                BasePanel panel = GameObject.Instantiate(Resources.Load<BasePanel>(Path.Combine("UIPanelPrefabs", panelType.ToString())));
                // Needs a scene object named Canvas. False keeps the prefab's local layout instead
                // of its world position.
                panel.transform.SetParent(GameObject.Find("Canvas").transform,false);
                panel.PanelInit(globalControl,this);
                uiPanelDict.Add(panelType, panel);
            }
            BasePanel panel_ = uiPanelDict[panelType];
            // Pushing a type already on the stack pushes the same instance again, so it holds two
            // slots.
            uiPanelStack.Push(panel_);
            panel_.OnEnter();
        }



        /// <summary>
        /// UI栈 pop 一个UI界面
        /// </summary>
        public void PopPanel()
        {
            // Popping an empty stack does nothing, and popping the last panel leaves none to
            // resume.
            if (uiPanelStack.Count <= 0)
            {
                return;
            }
            //关闭栈顶UI界面
            BasePanel topPanel = uiPanelStack.Pop();
            topPanel.OnExit();

            if (uiPanelStack.Count <= 0)
            {
                return;
            }
            BasePanel topPanel_ = uiPanelStack.Peek();
            topPanel_.OnResume();
        }
    }
}
