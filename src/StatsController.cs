/*
 * Counts game launches by adding one to the saved RunCount each time this component starts.
 */
using UnityEngine;

public class StatsController : MonoBehaviour
{
	void Start ()
    {
        int runCount = PlayerPrefs.GetInt("RunCount", 0);
        PlayerPrefs.SetInt("RunCount", runCount + 1);
	}
}
