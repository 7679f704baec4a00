using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Analytics;

namespace RalroLix
{
	[RequireComponent (typeof(Canvas))]
	public class ConsentPanel : MonoBehaviour
	{
		[SerializeField] Text 		_headerText;
		[SerializeField] Text 		_agreementText;
		[SerializeField] Text 		_hintText;
		[SerializeField] Text 		_finalText;
		[SerializeField] Button 	_agreeButton;
		[SerializeField] Button 	_disagreeButton;
		[SerializeField] Button 	_closeButton;
		[SerializeField] Text 		_privacyLinkText;
		[SerializeField] Button 	_privacyLinkButton;

		// Stage 1 - info/agreement/disagreement
		[SerializeField] GameObject	_stage1;
		// Stage 2 - final text
		[SerializeField] GameObject	_stage2;

		[SerializeField] RectTransform	_top;

		// Unity sdk stage
		[SerializeField] GameObject _stageUnity;
		[SerializeField] Text _unityText;
		[SerializeField] Button	_unityPrivacyButton;
		[SerializeField] Button _unityNextButton;

		[SerializeField] Text	_alreadyDisabledUnitySDKText;

		[SerializeField] GameObject _stageAge;
		[SerializeField] string _ageSceneTitle;

		List<Text>				_additionalTexts = new List<Text>();
		bool 					_playerInUSA;
		ConsentScrollSnap		_scroll;
		ConsentConfig 			_config;

		public Button AgreeButton{
			get{ return _agreeButton; }
		}

		public Button DisagreeButton{
			get{ return _disagreeButton; }
		}

		protected virtual void Start()
		{
		}

		public void Init (ConsentConfig config, 
			bool directlyToUnityStage=false,
			bool playerInEU=false, 
			bool playerInUSA=false)
		{
			_scroll = this.gameObject.GetComponentInChildren<ConsentScrollSnap>(true);
			_config = config;
			_playerInUSA = playerInUSA;

			_stage1.SetActive(true);
			_stage2.SetActive(false);
			_stageUnity.SetActive(false);
			_stageAge.SetActive(false);
			_unityPrivacyButton.gameObject.SetActive(true);
			_unityNextButton.gameObject.SetActive(false);

			if( _additionalTexts.Count > 0)
			{
				foreach(Text text in _additionalTexts)
				{
					Destroy(text.gameObject);
				}
				_additionalTexts.Clear();
			}

			_closeButton.interactable = true;
			_agreeButton.onClick.RemoveAllListeners();
			_disagreeButton.onClick.RemoveAllListeners();
			_closeButton.onClick.RemoveAllListeners(); 
			_privacyLinkButton.onClick.RemoveAllListeners();
			_unityNextButton.onClick.RemoveAllListeners();
			_unityPrivacyButton.onClick.RemoveAllListeners();

			_headerText.text = _config.AgreementHeaderText;

			_agreeButton.onClick.AddListener(()=>{Final(true);});
			_disagreeButton.onClick.AddListener(()=>{UnityStage();});
			_unityNextButton.onClick.AddListener(()=>{Final(false);});

			string agreementString = _config.AgreementTextAsset.text;
			if( agreementString.Length > 1000 )
			{
				var lines = SplitToLines( agreementString, 1000).ToArray();

				_agreementText.text = lines[0];
				if( lines.Length > 1 )
				{
					for( int x = 1; x < lines.Length; x++)
					{
						Text text = Instantiate(_agreementText,_agreementText.transform.parent);
						text.text = lines[x];
						_additionalTexts.Add(text);
					}
				}
			}
			else
			{
				_agreementText.text = agreementString;
			}
			_hintText.text = _config.HintText;
			_privacyLinkText.text = _config.PrivacyLinkText;
			_privacyLinkButton.onClick.AddListener(()=>{ Application.OpenURL(_config.PrivacyURL);});

			if (directlyToUnityStage)
				UnityStage ();

			if (playerInEU && !directlyToUnityStage)
			{
				_stage1.SetActive (false);
				_stageAge.SetActive (true);				
				_headerText.text = _ageSceneTitle;
			}
		}

		public void ClickOnUnityPrivacy()
		{
			DataPrivacy.FetchPrivacyUrl(OpenUrl);
			_unityPrivacyButton.gameObject.SetActive(false);
			StartCoroutine(ShowUnityNextButton());
		}

		public void SelectAge()
		{
			int year = DateTime.Now.Year;
			int playerYear;
			int.TryParse(_scroll.FocusedChild.GetComponent<Text>().text, out playerYear);

			Consent.SetPlayerYear ( playerYear );

			if (year - playerYear <= Consent.AGE_FOR_AUTO_REJECT) 
			{
				SendConsent(false);
				return;
			}

			_headerText.text = _config.AgreementHeaderText;
			_stage1.SetActive (true);				
			_stageAge.SetActive (false);
		}

		void OpenUrl(string url)
		{
			Application.OpenURL(url);
		}


		IEnumerator ShowUnityNextButton()
		{
			yield return new WaitForSeconds(1.5f);
			_unityNextButton.gameObject.SetActive(true);
		}

		void UnityStage()
		{
			_stage1.SetActive(false);
			_stage2.SetActive(false);

			_stageUnity.SetActive(true);
			_unityPrivacyButton.gameObject.SetActive(false);
			_unityNextButton.gameObject.SetActive(false);

			DataPrivacy.FetchOptOutStatus(OptOutAction);

			_unityText.text = _config.UnityStageText;
			_alreadyDisabledUnitySDKText.text = _config.AlradyDisabledUnitySDKText;
			_alreadyDisabledUnitySDKText.gameObject.SetActive(false);
		}

		void OptOutAction(bool status)
		{
			if( status )
			{
				_unityNextButton.gameObject.SetActive(true);
				_alreadyDisabledUnitySDKText.gameObject.SetActive(true);
			}
			else
			{
				_unityPrivacyButton.gameObject.SetActive(true);
			}
		}

		void Final(bool result)
		{
			_stage1.SetActive(false);
			_stage2.SetActive(true);
			_stageUnity.SetActive(false);

			string osName = "Android";
#if UNITY_IOS	
			osName = "iOS";
#endif

			_finalText.text = result ? _config.AcceptText.Replace("#os", osName) : _config.DeclineText.Replace("#os", osName);

			_closeButton.onClick.AddListener(()=>{SendConsent(result);});
		}

		void SendConsent( bool result )
		{
			_closeButton.interactable = false;
			if( result )
			{
				Consent.Agree( _playerInUSA );
			}
			else
			{
				Consent.Decline( _playerInUSA );
			}
		}

		// splits the text at line breaks into chunks no longer than maxLineLength
		IEnumerable<string> SplitToLines(string stringToSplit, int maxLineLength)
	    {
			#if ENABLE_CN || UNITY_XBOXONE
			string lb = "\r\n";
			char cb = '\r';
			#else
			string lb = "\n";
			char cb = '\n';
			#endif
	        string[] lines = stringToSplit.Split(new char[] { cb });
			StringBuilder paragraph = new StringBuilder();
	
	        foreach (string line in lines)
	        {
	            if (line.Length + paragraph.Length <= maxLineLength)
	            {
				paragraph.Append(line + lb);
	            }
	            else
	            {
	                if (paragraph.Length > 0)
	                {
	                    yield return paragraph.ToString().Trim();
	                    paragraph.Length = 0;
	                    paragraph.Capacity = 0;
	                }
	                string overflow = line;
	                while (overflow.Length > maxLineLength)
	                {
	                    yield return overflow.Substring(0, maxLineLength);
	                    overflow = overflow.Substring(maxLineLength);
	                }
				paragraph.Append(overflow + lb);
	            }
	        }
	
	        yield return paragraph.ToString().Trim();
	    }
	}
}
