using UnityEngine;

public class LaunchSettings : MonoBehaviour
{
    [SerializeField]
    private bool _resetSave;

    // Use this for initialization
    void Start()
    {
    }
}
