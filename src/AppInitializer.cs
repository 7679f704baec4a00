using System.Collections.Generic;
using UnityEngine;

#if UNITY_ANDROID
	using UnityEngine.Android;
#endif

public class AppInitializer : MonoBehaviour
{

    [SerializeField] private string videoPath;
    [SerializeField] private float videoDelay;
    [SerializeField] private float staticSplashDelay;
    [SerializeField] private AppLoader targetAppLoader;
    [SerializeField] private GameObject progressBar;
    [SerializeField] private GameObject soundManager;
    [SerializeField] private GameObject bg;
    [SerializeField] private List<PermissionContainer> _permissions;

    private float _summaryDelay ;
    private float _totalDelay;
    private bool _isFinished;
    private bool _arePermissionsProcessed;
    private List<PermissionContainer> _permissionsQueue = new List<PermissionContainer>();

    private void Start ()
	{
		if (_permissions != null && _permissions.Count >=0)
		{
			CheckPermissions();
		}
		else
		{
			_arePermissionsProcessed = true;
			Init();
		}

	}

	private void CheckPermissions()
	{
		List<AndroidPermission> secondRequestList = new List<AndroidPermission>();

		foreach (var permission in _permissions)
		{
			if (!secondRequestList.Contains(permission.Permission))
			{
				secondRequestList.Add(permission.Permission);
				if (!UniAndroidPermission.IsPermitted(permission.Permission))
				{
					var doNotAskAgain = PlayerPrefs.GetInt("permission_never_ask_" + permission.Permission.ToString(), 0);
					if (doNotAskAgain == 0)
					{
						_permissionsQueue.Add(permission);	
					}
					
				}
				else
				{
					PlayerPrefs.SetInt("permission_never_ask_"+ permission.Permission.ToString(), 0);
				}	
			}		
		}
		ProcessQueue();
	}

	private void ProcessQueue()
	{
		if (_permissionsQueue != null && _permissionsQueue.Count > 0)
		{

			PermissionContainer permission = _permissionsQueue[0];
			ShowExplanationPopup(permission);
		}
		else
		{
			_arePermissionsProcessed = true;
			Init();
		}
		
	}

	private void ShowExplanationPopup(PermissionContainer permission)
	{
		var languageManager = SmartLocalization.LanguageManager.Instance;
		MobileNativeMessage message = new MobileNativeMessage(languageManager.GetTextValue("POPUP_ATTENTION"), languageManager.GetTextValue(permission.Explanation));
		message.OnComplete += ExplanationClosed;
	}

	private void ExplanationClosed()
	{
		PermissionContainer permission = _permissionsQueue[0];
		if (!UniAndroidPermission.IsPermitted(permission.Permission))
		{
			UniAndroidPermission.RequestPremission(permission.Permission,
				() =>
				{
					_permissionsQueue.RemoveAt(0);
					ProcessQueue();
				}
				, (isNeverAsk) =>
				{
					if (!isNeverAsk)
					{
						ShowExplanationPopupSecondTime(permission);
					}
					else
					{
						PlayerPrefs.SetInt("permission_never_ask_" + permission.Permission.ToString(), 1);
						ShowInstructionPopup(permission);
					}	
				} 
				
				);
		}
	}

	private void ShowExplanationPopupSecondTime(PermissionContainer permission)
	{
		var languageManager = SmartLocalization.LanguageManager.Instance;
		MobileNativeDialog dialog = new MobileNativeDialog(languageManager.GetTextValue("POPUP_ATTENTION"), languageManager.GetTextValue(permission.Explanation)+" "+ languageManager.GetTextValue("POPUP_DISABLE"), languageManager.GetTextValue("POPUP_RETRY"), languageManager.GetTextValue("POPUP_SURE"));
		dialog.OnComplete += ExplanationClosedSecondTime;
	}

	private void ShowInstructionPopup(PermissionContainer permission)
	{
		var languageManager = SmartLocalization.LanguageManager.Instance;
		MobileNativeMessage message = new MobileNativeMessage(languageManager.GetTextValue("POPUP_ATTENTION"), languageManager.GetTextValue(permission.Instruction));
		message.OnComplete += InstructionClosed;
	}

	private void InstructionClosed()
	{
		_permissionsQueue.RemoveAt(0);
		ProcessQueue();
	}

	private void ExplanationClosedSecondTime(MNDialogResult result)
	{
		if (result == MNDialogResult.YES)
		{
			ExplanationClosed();
		}
		else
		{
			_permissionsQueue.RemoveAt(0);
			ProcessQueue();
		}
	}
	
	private void Init ( )
	{
		Application.targetFrameRate = 60;	
        Handheld.PlayFullScreenMovie(videoPath, Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFill);
		_summaryDelay += videoDelay;
        bg.SetActive(false);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        _summaryDelay += staticSplashDelay;
        _totalDelay = _summaryDelay;
    }



    private void Update ( )
	{
		if (!_arePermissionsProcessed)
			return;
		
        _summaryDelay -= Time.deltaTime;

        if (!bg.activeSelf && _summaryDelay <= _totalDelay - (videoDelay/3)) /** <--- Фоновое изображение включаем за 1/3 до завершения видео */
        {
            bg.SetActive(true);
        }

        if ( !_isFinished && _summaryDelay <= 0 )
		{
            _isFinished = true;
			StartLoading ( );
			
		}
	}
	
	private void StartLoading ( )
	{
		targetAppLoader.enabled = true;
		progressBar.SetActive(true);
		soundManager.SetActive(true);
	}

}
