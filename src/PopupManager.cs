/*
 * Keeps one persistent queue of popup requests and shows them inside the scene's PopupContainer.
 * AddPopupToQueue appends a request, using a default ShowInfo when none is given, and may open it
 * at once. OpenNextPopup starts PopupInit, which after a 0.3 s delay instantiates the prefab
 * PopupInfos lists for the head's type. It then shows that popup, ties the container's button to
 * closing it, and only after that removes the head from the queue. Each main menu load opens the
 * next queued request and may queue a vote prompt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PopupManager : MonoBehaviour {
    public static PopupManager Instance;

    public PopupInfos PopupInfos;

    public enum TPopupType
    {
        Level,
        Fedup,
        Noads,
        FullVersion,
        PremiumAnimal,
        LocalNotification,
        Vote,
        BonusAnimal,
        ParentalGate
    }

    public class PopupQueueInfo
    {
        public TPopupType Type;
        public PopupController.ShowInfo Info;
    }

    private List<PopupQueueInfo> _popupOpenSequence;

    /// <summary>
    /// Counts main menu loads that follow a newly opened animal.
    /// </summary>
    int _voteCounter = 0;

    string _animalId;

    void Awake() 
    {
        _popupOpenSequence = new List<PopupQueueInfo>();

        DontDestroyOnLoad(this.gameObject);
        Instance = this;
    }        

    public void OnLevelWasLoaded()
    {
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Equals("MainMenu")) {

            OpenNextPopup();

            // Example: the third such load raises the counter to 3, which queues Vote without
            // showing it and resets the counter to 0. The vote then waits for a later
            // OpenNextPopup.
            if (FeedPlayerProgress.Instance.HasJustOpenedAnimal()) {
                _voteCounter++;
            }
            if (_voteCounter > 2) {
                AddPopupToQueue(TPopupType.Vote, new PopupController.ShowInfo(), false);
                _voteCounter = 0;
            }
        }
    }

    public void AddPopupToQueue(TPopupType type, PopupController.ShowInfo info = null, bool showInstantly = false)
    {        
        var popupQueueInfo = new PopupQueueInfo
        {
            Info = info ?? new PopupController.ShowInfo(),
            Type = type,
        };

        _popupOpenSequence.Add(popupQueueInfo);

        if (showInstantly)
        {            
            OpenNextPopup();
        }
    }
        
    public void OpenNextPopup()
    {
        if (_popupOpenSequence.Count < 1)
            return;

        Debug.Log("Open next popup");
        StartCoroutine(PopupInit());
    }
    
    public IEnumerator PopupInit()
    {
        yield return new WaitForSeconds(0.3f);
        
        // Rechecked after the delay because another PopupInit started meanwhile may have emptied
        // the queue.
        if (_popupOpenSequence.Count < 1)
            yield break;

        // First throws InvalidOperationException when PopupInfos has no entry for the head's type.
        var popupInfoRect = PopupInfos.PopupDatas.First(o => o.Type == (this._popupOpenSequence.First().Type)).PopupRect;

        if (PopupContainer.Instance == null)
        {
            Debug.LogError("Add PopupContainer to scene.");
            yield break;
        }
        
        var popupInstance = Instantiate(popupInfoRect);
        var popupController = popupInstance.GetComponent<PopupController>();
        popupController.transform.SetParent(PopupContainer.Instance.transform, false);
        popupController.Show(_popupOpenSequence.First().Info);

        PopupContainer.Instance.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(popupController.CloseFromContainer); 
        // The listener is removed once the popup raises OnClosed, so later container clicks no
        // longer reach a closed popup.
        popupController.OnClosed += item => PopupContainer.Instance.GetComponent<UnityEngine.UI.Button>().onClick.RemoveListener(popupController.CloseFromContainer);
        
        // The head is removed last, so when the container is missing the request stays queued for
        // a later attempt.
        _popupOpenSequence.Remove(_popupOpenSequence.First());
    }
}
