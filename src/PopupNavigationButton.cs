/*
 * Opens a popup prefab when its button is clicked. It clears navigation popups, passes an optional
 * parental gate, then places the new popup under PopupContainer and shows it.
 */
using Project.Dialogs;
using UnityEngine;
using UnityEngine.UI;

public class PopupNavigationButton : MonoBehaviour 
{
    private PopupContainer _popupContainer;
    
    [SerializeField]
    private PopupInfo _popupInfo;

    [SerializeField]
    private bool _useParentalGate;

    void Start()
    {
        Button button = GetComponent<Button> ();

        if (button == null) 
        {
            // Adds a Button if the object has none, so any object can open a popup.
            button = gameObject.AddComponent<Button> ();
        }

        button.onClick.AddListener (OpenPopup);
        
        // Cached once at Start. If no container exists then, Success logs an error and opens
        // nothing.
        _popupContainer = PopupContainer.Instance;
    }
    
    private void OpenPopup()
    {
        if (MainMenuNavigationController.Instance != null)
        {
            MainMenuNavigationController.Instance.ClearPopups();
        }
                
        if (_useParentalGate)
        {
            ParentalGateManager.Show(Success);
        }
        else
        {
            Success();
        }
    }

    private void Success()
    {
        Debug.Log("Open Popup");
        
        if (_popupContainer == null)
        {
            Debug.LogError("Add PopupContainer to scene.");
            return;
        }
        
        Transform popup = Instantiate(_popupInfo.Popup);
        var popupController = popup.GetComponent<PopupController>();
        
        // With worldPositionStays false, the prefab keeps its own layout under the container.
        popupController.transform.SetParent(_popupContainer.transform, false);
        popupController.Show(null);
        
        // A click on the container closes this popup, so the container must carry a Button. The
        // listener is removed on OnClosed, so later clicks don't reach a destroyed popup.
        _popupContainer.GetComponent<Button>().onClick.AddListener(popupController.CloseFromContainer);
        popupController.OnClosed += item => _popupContainer.GetComponent<Button>().onClick.RemoveListener(popupController.CloseFromContainer);
    }
}
