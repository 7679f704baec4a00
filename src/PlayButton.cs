/*
 * Starts a feeding scene for the animal the carousel has in focus. It follows
 * ScrollSnap.OnScrollChanged, subscribes to the focused tile's OnStateUpdated, and stays active
 * only while that animal IsReady. On the very first launch it flashes whenever it is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Gameplay;
using Project;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlayButton : MonoBehaviour, IPointerClickHandler {

	private bool _needToFlash = false;

	private AnimalButton _selectedAnimalButton;

	[SerializeField]
	private Color _flashColor;
	[SerializeField]
	private float _flashSpeed;

	private Image _buttonImage;

	private bool _isRunning = false;

	private void Awake()
	{
		_buttonImage = GetComponent<Image>();

		// The key defaults to 1, so only the first run ever reads 1 and then stores 0;
		// _needToFlash stays true for the rest of that session.
		if (PlayerPrefs.GetInt("Button_Play_FirstRun", 1) == 1) {
			PlayerPrefs.SetInt("Button_Play_FirstRun", 0);
			_needToFlash = true;
		}
	}

	private void Start()
	{
		ScrollSnap.Instance.OnScrollChanged += OnAnimalChanged;
	}

	private void FlashInfinite()
	{
		if (!_needToFlash) {
			return;
		}

		StartCoroutine(FlashInfiniteCoroutine());
	}

	private IEnumerator FlashInfiniteCoroutine()
	{
		while(true) {
	    	float lValue = 0;

	   	 	Color startColor = _buttonImage.color;

	    	while (lValue < 1)
	    	{
	        	lValue += Time.deltaTime * _flashSpeed;

	        	_buttonImage.color = Color.Lerp(startColor, _flashColor, Mathf.Min(lValue, 1));

	        	yield return null;
	    	}

	    	lValue = 0;
	    
	    	while (lValue < 1)
	    	{
	        	lValue += Time.deltaTime * _flashSpeed;

	        	_buttonImage.color = Color.Lerp(_flashColor, startColor, Mathf.Min(lValue, 1));

	        	yield return null;
	    	}
	    }
	}

	private void OnEnable()
	{
		FlashInfinite();
	}

	private void OnDisable()
	{
		// Deactivation stops this object's coroutines, so the colour is reset here rather than
		// left mid-fade.
		_buttonImage.color = Color.white;
	}

	private void OnAnimalChanged(AnimalButton animal)
	{
		// Unsubscribes from the previous tile so that only the focused tile can toggle this
		// button.
		if (_selectedAnimalButton != null)
		{
			_selectedAnimalButton.OnStateUpdated -= OnButtonUpdated;
		}

		_selectedAnimalButton = animal;

		if (_selectedAnimalButton != null)
		{
			_selectedAnimalButton.OnStateUpdated += OnButtonUpdated;
		}

		OnButtonUpdated();
	}

	private void OnButtonUpdated()
	{

		// Deactivating ends any flash, and reactivating runs OnEnable again.
		if (_selectedAnimalButton != null && _selectedAnimalButton.IsReady) {
			gameObject.SetActive(true);
		} else {
			gameObject.SetActive(false);
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// _isRunning stops a second tap from loading the scene twice.
		if (_isRunning || _selectedAnimalButton == null || !_selectedAnimalButton.IsReady) {
			return;
		}

		_isRunning = true;

		FeedGameplayContext.Initialize(_selectedAnimalButton.AnimalId);

		string sceneName = "Feeding";

		var animal = FeedPlayerProgress.Instance.GetAnimal(_selectedAnimalButton.AnimalId);
		
		// Porridge and any unmatched dish type load Feeding; pie loads FeedingPie.
		if(animal.dishType == DishType.Porridge)
		{
			sceneName = "Feeding";
		}
		else if (animal.dishType == DishType.Pie)
		{
			sceneName = "FeedingPie";
		}
		
		SceneLoader.LoadScene(sceneName, "LevelLoader", "ScreenLoader");
	}
}
