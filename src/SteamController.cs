/*
 * Passes steam start and stop requests on to the single PanController instance, so they can be
 * triggered from this object.
 */
using UnityEngine;

public class SteamController : MonoBehaviour
{
    public void StartSteam()
    {
        PanController.Instance.StartSteam();
    }

    public void StopSteam()
    {
        PanController.Instance.StopSteam();
    }
}
