/*
 * Guards an action behind the parental puzzle when remote config asks for it. Show runs the
 * success callback directly when no manager has woken or parental control is off. Otherwise it
 * queues a ParentalGate popup with both callbacks and asks for it to open at once. The manager
 * registers itself in Awake and persists across scene loads.
 */
using System;
using UnityEngine;

namespace Project.Dialogs
{
    public class ParentalGateManager : MonoBehaviour
    {
        private static ParentalGateManager _instance;
        private bool _showing;

        private void Awake()
        {
            _instance = this;
            DontDestroyOnLoad(this);
        }

        public static void Show(Action successCallbak, Action cancelCallback = null)
        {
            // With no manager the gate is skipped entirely, and the cancel callback is never
            // called.
            if (_instance == null) {                
                if (successCallbak != null) {
                    successCallbak();
                }
                //получить доступ ко всем фичам без родительского контроля
                return;
            }

            // IsParentalControl falls back to true before remote values are activated, so the
            // dialog is shown by default.
            if (RemoteConfig.IsParentalControl()) {
                _instance.ShowDialog(successCallbak, cancelCallback);
                return;
            }

            if (successCallbak != null) {
                successCallbak();
            }
        }

        void ShowDialog(Action successCallbak, Action cancelCallback)
        {
            var info = new ParentalPopupShowInfo()
            {
                SuccesCallback = successCallbak,
                CancelCallback = cancelCallback
            };

            // Opening right away still goes through PopupManager's 0.3 s delay and shows the queue
            // head, so requests queued earlier appear before the gate.
            PopupManager.Instance.AddPopupToQueue(PopupManager.TPopupType.ParentalGate, info, true);
        }
    }
}
