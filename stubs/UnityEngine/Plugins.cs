// Stand-ins for two device SDKs (not rebuilt): Umeng analytics, whose events are logged, and the native popups
// plugin, whose alert dialog is logged and waits for the host to press one of its two buttons.
using System;
using UnityEngine;

namespace Umeng
{
    public static class Analytics
    {
        public static void Event(string eventId)
        {
            Debug.Log("Umeng: Event " + eventId);
        }

        public static void Event(string eventId, string label)
        {
            Debug.Log("Umeng: Event " + eventId + " " + label);
        }

        public static void PageEnd(string pageName)
        {
            Debug.Log("Umeng: PageEnd " + pageName);
        }
    }
}

namespace TheNextFlow.UnityPlugins
{
    public static class MobileNativePopups
    {
        private static Action acceptAction;
        private static Action cancelAction;

        public static void OpenAlertDialog(string title, string message, string accept, string cancel, Action onAccept, Action onCancel)
        {
            Debug.Log(string.Format("Dialog: {0} / {1} [{2}] [{3}]", title, message, accept, cancel));
            acceptAction = onAccept;
            cancelAction = onCancel;
        }

        // Host-facing: the player presses the dialog's accept or cancel button.
        public static void Press(bool accept)
        {
            Action action = accept ? acceptAction : cancelAction;
            acceptAction = cancelAction = null;
            if (action != null) action();
        }
    }
}
