/*
 * Drives one animal tile in the selection carousel. It derives open, waiting and locked state from
 * player progress and the feeding timer, shows the locker or the hunger and dish bubbles to match,
 * and answers taps with popups, sounds and analytics. Start runs ProcessLock, and purchase and
 * restore callbacks run it again so that a bought animal unlocks in place. The timer reports back
 * through OnTimerFinished, which clears the waiting state and raises OnStateUpdated for listeners
 * such as the play button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Gameplay;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Project;
using Project.Dialogs;

public class AnimalButton : MonoBehaviour, ITimerListener, IPointerClickHandler
{
	/// <summary>
	/// Raised from UpdateButtonState before the dish bubble is refreshed; in the code here that
	/// happens only when the timer finishes.
	/// </summary>
	public event Action OnStateUpdated;

	public string AnimalId
	{
		get
		{
			return _animalInfo.AnimalId;
		}
	}

	/// <summary>
	/// True only for an opened animal whose timer has run out; the play button checks this before
	/// it starts a feeding scene.
	/// </summary>
	public bool IsReady
    {
        get
        {
            return _isOpened && !_isWaiting;
        }
    }

	public bool IsLocked
	{
		get
		{
			return !_isOpened;
		}
	}

	/// <summary>
	/// Locked and listed by IsAnimalInFullVersion; a tap on these tiles opens the premium popup,
	/// and they keep their default locker sprite.
	/// </summary>
	public bool IsLockedAsPremium
	{
		get
		{
			return IsLocked && GameplaySettings.Instance.feedGameplaySettings.IsAnimalInFullVersion(AnimalId);
		}
	}

	[SerializeField]
	private AnimalSettings _animalInfo;
	[SerializeField]
	private GameObject _locker;
	[SerializeField]
	private GameObject _shadow;

    [SerializeField]
    private Sprite _simpleLockerSprite;
    [SerializeField]
    private Image _imageLockerRenderer;
    [SerializeField]
    private Color _flashColor = new Color(0.55f, 0.55f, 0.55f, 1);
    [SerializeField]
    private float _flashSpeed = 1;

    [SerializeField]
    private TimerController _time;
    [SerializeField]
    private GameObject _hunberBubble;

    [SerializeField]
    private Image _porridgeBubble;
    [SerializeField]
    private Image _pieBubble;
    [SerializeField]
    private Image _porridgeSprite;

    /// <summary>
    /// ProcessLock sets both flags; only OnTimerFinished clears _isWaiting again.
    /// </summary>
    private bool _isOpened;
    private bool _isWaiting;

	private void Start () {
		_shadow.SetActive(false);
		// Re-checks the hunger bubble every half second so that it follows later changes to the
		// timer and locker objects.
		StartCoroutine(CheckTimer());


		ProcessLock();
		IAPController.Instance.AddOnPurchasedPassListener(OnProductPurchased);
		IAPController.Instance.AddOnRestoreListener(OnProductPurchased);

		// The hunger bubble shows only while neither the timer object nor the locker is active;
		// CheckTimer repeats this test afterwards.
		_hunberBubble.SetActive(!(_time.gameObject.activeSelf || _locker.activeSelf));
	}

	private void OnProductPurchased(string productName)
	{
		ProcessLock();
	}

    /// <summary>
    /// Reads opened state from FeedPlayerProgress, so it can run repeatedly; after a purchase or
    /// restore it turns a locked tile into an open one.
    /// </summary>
    private void ProcessLock()
    {
        if (FeedPlayerProgress.Instance.IsAnimalOpened(AnimalId))
        {
            _locker.SetActive(false);
            _isOpened = true;

            // A zero or negative remaining time means the animal can be fed now; any positive
            // remainder marks it as waiting.
            if (Timer.TimeRemains(AnimalId).TotalSeconds <= 0)
            {
                _isWaiting = false;
            }
            else
            {
                _isWaiting = true;
            }

            // Passes this tile as the ITimerListener, which is how OnTimerFinished gets called.
            _time.Activate(AnimalId, this);
        }
        else
        {
            _time.gameObject.SetActive(false);
            _locker.SetActive(true);

            // Animals in the full-version list return here and keep the locker sprite the tile
            // already has; every other locked animal switches to the simple locker sprite.
            if (GameplaySettings.Instance.feedGameplaySettings.IsAnimalInFullVersion(AnimalId))
            {
                return;
            }
            
            _imageLockerRenderer.sprite = _simpleLockerSprite;
        }
    }

    private void UpdateButtonState()
    {
    	if (OnStateUpdated != null)
    	{
    		OnStateUpdated();
    	}
		
    	// Once the animal is no longer waiting, a dish is generated for it, and its bubble shows
    	// either porridge tinted with the progress colour or pie.
    	if(!_isWaiting)
    	{
    		FeedPlayerProgress.Instance.GenerateAnimalDish(_animalInfo.AnimalId);
    		AnimalProgress animal = FeedPlayerProgress.Instance.GetAnimal(_animalInfo.AnimalId);

    		if(animal != null)
    		{
    			if(animal.dishType == DishType.Porridge)
    			{
    				_porridgeBubble.gameObject.SetActive(true);
    				_pieBubble.gameObject.SetActive(false);
    				_porridgeSprite.color = animal.GetPorridgeColor();
    			}
    			else if (animal.dishType == DishType.Pie)
    			{
    				_porridgeBubble.gameObject.SetActive(false);
    				_pieBubble.gameObject.SetActive(true);
    			}
    		}

    	}
	}

	public void Flash()
	{
		StartCoroutine(FlashLocker());
	}

	private IEnumerator FlashLocker()
	{
        // Runs five fade cycles. Each half lasts about 1 / _flashSpeed seconds, so the default
        // speed of 1 gives roughly ten seconds in total.
        for (var i = 0; i < 5; i++)
        {
            var lValue = 0f;

            // Captured for each cycle so that the fade returns to the colour the locker had when
            // that cycle began.
            var startColor = _imageLockerRenderer.color;

            while (lValue < 1)
            {
                lValue += Time.deltaTime * _flashSpeed;

                // Mathf.Min clamps the last frame's overshoot so the colour lands exactly on the
                // target.
                _imageLockerRenderer.color = Color.Lerp(startColor, _flashColor, Mathf.Min(lValue, 1));

                yield return null;
            }


            lValue = 0f;

            while (lValue < 1)
            {
                lValue += Time.deltaTime * _flashSpeed;

                _imageLockerRenderer.color = Color.Lerp(_flashColor, startColor, Mathf.Min(lValue, 1));

                yield return null;
            }
        }
    }

    private IEnumerator CheckTimer() {
    	while(true) {
    		yield return new WaitForSeconds(0.5f);

    		_hunberBubble.SetActive(!(_time.gameObject.activeSelf || _locker.activeSelf));
    	}

    }

    public void OnTimerFinished()
    {
    	_isWaiting = false;
    	UpdateButtonState();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
    	// Any tap first centres this tile in the carousel, whatever its state.
    	ScrollSnap.Instance.FocusOnButton(this);

		if(_locker.activeSelf)
		{
			// A locked full-version animal opens the premium popup and then falls through, so the
			// code below also plays the closed sound and logs a closed tap.
			if(GameplaySettings.Instance.feedGameplaySettings.IsAnimalInFullVersion(AnimalId))
			{
				PopupManager.Instance.AddPopupToQueue(PopupManager.TPopupType.PremiumAnimal, new RewardPopupController.RewardShowInfo { AnimalId = _animalInfo.AnimalId }, true);
				AnalyticsManager.Instance.LogEvent("main_menu", "tap_to_premium_animal", AnimalId);
			}
			else
			{
				// Other locked animals ask for the full version behind the parental gate unless it
				// is already owned. If it is owned, the tap carries on as it would for an open
				// tile.
				if (!IAPController.Instance.IsProductPurchased("FullVersion"))
				{
					ParentalGateManager.Show(() =>
					{
						PopupManager.Instance.AddPopupToQueue(PopupManager.TPopupType.FullVersion, null, true);
						AnalyticsManager.Instance.LogEvent("main_menu", "goto_shop", AnimalId);
					}, null);

					return;
				}
			}
		}

        // The timer shows only for opened animals. Without the full version, a tap here opens the
        // premium popup instead of playing the timer sound.
        if (_time.gameObject.activeSelf)
        {
        	AnalyticsManager.Instance.LogEvent("main_menu", "tap_to_timer_animal", AnimalId);

        	if (!IAPController.Instance.IsProductPurchased("FullVersion"))
        	{
        		PopupManager.Instance.AddPopupToQueue(PopupManager.TPopupType.PremiumAnimal, new RewardPopupController.RewardShowInfo { AnimalId = _animalInfo.AnimalId }, true);
				return;
			}
			else
			{
				SoundManager.Instance.PlaySound("tap_timer", false, false, false, 1f);
			}
       	}

		// Every tap that reaches this point plays exactly one of the closed or hungry sounds.
		if(_locker.activeSelf)
		{
			SoundManager.Instance.PlaySound("tap_closed", false, false, false, 1f);
			AnalyticsManager.Instance.LogEvent("main_menu", "tap_to_closed_animal", AnimalId);
		}
		else
		{
			SoundManager.Instance.PlaySound("tap_hungry", false, false, false, 1f);
		}
		
	}

	private void OnDestroy()
	{
		// Unsubscribes from the IAPController singleton so that it stops calling ProcessLock on a
		// destroyed tile.
		IAPController.Instance.RemoveOnPurchasedPassListener(OnProductPurchased);
		IAPController.Instance.RemoveOnRestorePassListener(OnProductPurchased);
	}
}
