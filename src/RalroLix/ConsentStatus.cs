/*
 * Decides on Awake whether the default consent object is shown. It stays hidden when an
 * InternetChecker exists or when ConsentInitializer flags the player as in the EU or USA.
 * Otherwise, its visibility follows the Unity data-privacy opt-out status, which is fetched
 * asynchronously. Change loads the "Consent" scene at most once per instance.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace RalroLix
{
    public class ConsentStatus : MonoBehaviour
    {
        [SerializeField]
        GameObject _consentDefault;

        bool _clicked = false;

        void Awake()
        {
            CheckConsent();
        }

        public void CheckConsent()
        {
	        InternetChecker ic = FindObjectOfType<InternetChecker>();
	        if( ic != null )
	        {
                _consentDefault.SetActive(false);
            }
            else
            {
                _consentDefault.SetActive(false);
                if (ConsentInitializer.PlayerInEU || ConsentInitializer.PlayerInUSA)
                {
                    _consentDefault.SetActive(false);
                } 
                else 
                {
                    DataPrivacy.FetchOptOutStatus(OptOutAction);
                }
	        }
        }

        /// <summary>
        /// Callback for FetchOptOutStatus: true (opted out) hides the object, and false shows it.
        /// </summary>
        void OptOutAction(bool status)
        {
            if( status )
            {
                _consentDefault.SetActive(false);
            }
            else
            {
                _consentDefault.SetActive(true);
            }
        }

        public void Change()
        {
            if (_clicked == true)
                return;

            // The flag is never reset here, so repeated taps cannot issue more than one scene
            // load.
            _clicked = true;
            SceneManager.LoadScene("Consent");
        }
    }
}
