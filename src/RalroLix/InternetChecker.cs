/*
 * Survives scene loads and requests a fixed endpoint after a 10-second delay. A successful reply
 * with at least two comma-separated fields goes to a ConsentInitializer if one exists, and then
 * the checker destroys itself. On an HTTP or network error, the retry delay doubles up to a cap:
 * 20, 40, 80, 120, 120 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace RalroLix
{
	public class InternetChecker : MonoBehaviour 
	{
		const string IPAPI_URI = @"http://203.0.113.10:3080/";
	
		float 		_delay = 10f;

		void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}

		void Start () 
		{
			Invoke("CheckInternet",_delay);
		}

		void CheckInternet()
		{
			StartCoroutine( CheckIpapiStatus() );
		}

		IEnumerator CheckIpapiStatus()
		{
			Debug.Log("Interner Checker: start");
			var request = UnityWebRequest.Get (IPAPI_URI);
			// The coroutine resumes only once the request has completed.
			yield return request.Send ();

			if (!request.isHttpError && !request.isNetworkError) 
			{
				Debug.Log("Interner Checker: internet avaliable");
				string[] parts = request.downloadHandler.text.Split(',');

				if( parts.Length > 1)
				{
					var consentInit = FindObjectOfType<ConsentInitializer>();
					if( consentInit != null )
					{
						Debug.Log("Consent found");
						consentInit.InternetAvaliableNow(parts);
					}
					else
					{
						Debug.Log("Consent not found");
					}
				}
				// Any successful response ends the checks, even if it has too few fields or no
				// initializer was found.
				Destroy(gameObject);
			} 
			else 
			{
				_delay *= 2;
				if(_delay > 120f)
				{
					_delay = 120f;
				}			
				Debug.Log("Interner Checker: no internet, delay: "+_delay);
				Invoke("CheckInternet",_delay);
			}
		}
	}
}
