/*
 * Sample component that shows the call order the experiment manager needs: Initialize runs in
 * Start, and a survey is displayed later through InitSurvey. It can optionally clear the stored
 * token first.
 */
using ExperimentSDK;
using ExperimentSDK.API.Display;
using ExperimentSDK.API.Survey;
using UnityEngine;

namespace ExperimentSDK.Example.Scripts
{ 
    public class ExampleScript : MonoBehaviour
    {
        [SerializeField] private string _applicationIdentifier;
        [SerializeField] private bool _cleanAuth;

        void Start()
        {
            // Clearing happens before Initialize so that the authorization check inside
            // initialization sees no stored token.
            if (_cleanAuth)
            {
                Debug.Log("Clearing auth...");
                ExperimentManager.ClearStoredToken();
            }
            
            ExperimentManager.Initialize(_applicationIdentifier, Debug.LogError, () => 
            {
                Debug.Log("Experiments initialized!");
            });
        }

        public void InitSurvey()
        {
            // "BEGIN DISPLAY" is logged when the survey has loaded and is shown. "FINISH DISPLAY"
            // is logged when it completes without error. Failures and timeouts go to
            // Debug.LogError.
            ExperimentManager.Display(Debug.LogError, () =>
            {
                Debug.Log("FINISH DISPLAY");
            },
            () => 
            {
                Debug.Log("BEGIN DISPLAY");
            });
        }
    }
}
