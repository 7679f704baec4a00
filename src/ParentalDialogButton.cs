/*
 * When OnClick runs, sends its inspector-set answer to the ParentalDialogController on this object
 * or a parent. If none was assigned, it looks the controller up and caches it; if none is found,
 * the click does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ParentalDialogButton : MonoBehaviour {
    [SerializeField]
    private int _taskResult;
    [SerializeField]
    ParentalDialogController _dialog;

    void OnClick(){        
        if (_dialog == null) {
            _dialog = this.GetComponentInParent<ParentalDialogController>();
        }

        if (_dialog != null) {
            _dialog.ProcessParental(_taskResult);
        }
    }
}
