/*
 * Visual states of a pie cap. SetBaking hides the raw base and raw cap and shows the stove cap at
 * a given point. SetBaked leaves only the ready cap visible. The panel icon and the ready cap are
 * exposed for menus and tutorials.
 */
using UnityEngine;

public class CapDecoration : MonoBehaviour
{
    [SerializeField]
    private Sprite _panelIcon;

    [SerializeField]
    private GameObject _rawBase;
    [SerializeField]
    private GameObject _rawCap;

    [SerializeField]
    private GameObject _stoveCap;
    [SerializeField]
    private GameObject _readyCap;

    public GameObject ReadyCap { get => _readyCap; }

    /// <summary>
    /// The point is a world position, because the stove cap's transform.position is set.
    /// </summary>
    public void SetBaking(Vector3 point)
    {
        _rawBase.SetActive(false);
        _rawCap.SetActive(false);
        _stoveCap.transform.position = point;
        _stoveCap.SetActive(true);
        _readyCap.SetActive(false);
    }

    public void SetBaked()
    {
        _rawBase.SetActive(false);
        _rawCap.SetActive(false);
        _stoveCap.SetActive(false);
        _readyCap.SetActive(true);
    }

    public Sprite GetPanelIcon()
    {
        return _panelIcon;
    }

    public void ApplyCap()
    {

    }
}
