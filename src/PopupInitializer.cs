/*
 * Publishes the popup container assigned to this scene as the shared PopupContainer instance
 * during Awake.
 */
using UnityEngine;

public class PopupInitializer : MonoBehaviour
{
    [SerializeField]
    PopupContainer _popupContainer;

    private void Awake()
    {
        PopupContainer.Instance = _popupContainer;
    }
}
