/*
 * Scene object under which popups are placed, with a shade image behind them. It is reached
 * through a static Instance that is assigned elsewhere.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupContainer : MonoBehaviour
{
    public Image Shadow;
    
    private static PopupContainer _instance;
    public static PopupContainer Instance
    {
        get
        {
            return _instance;
        }
        set
        {
            _instance = value;
        }
    }
    
    public void SwichShadow(bool on)
    {
        // Both the component and its object are switched, so the shade is fully shown or fully
        // hidden.
        Shadow.enabled = on;
        Shadow.gameObject.SetActive(on);
    }
}
