/*
 * Runs the plate-washing scene. Start creates a plate for each fed animal that still needs
 * washing. Each plate then goes through a fresh copy of the inspector scenario, one phase per
 * ProcessNextStep call. The first phase of a plate starts when that plate finishes moving in;
 * later phases start when the current target object is finished. When every plate is done, the
 * scene raises OnGameplayFinished, clears the wash list, plays a sound and, after a delay, shows
 * the cross-promo and experiment screens and any interstitial ad, then loads the main menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Gameplay;
using Core.Services;
using UnityEngine;

public class WashGameplay : GameplayBase
{

    [SerializeField] private GameObject _platePrefab;

    [SerializeField] private float _finishTimeout = 2.8f;

    [SerializeField] private List<WashingScenarioPhase> _scenario = new List<WashingScenarioPhase>();

    public event Action<bool> OnGameplayFinished;

    private InteractableObjectController _currentObject;
    private List<AnimalSettings> _animals = new List<AnimalSettings>();
    private List<WashingScenarioPhase> _receipt = new List<WashingScenarioPhase>();
    private List<WashableController> _plates = new List<WashableController>();
    private Action _endMoveAction;

    private void Awake()
    {
        // This registers the scene as the static instance that the base class uses.
        GameplayBase._baseInstance = this;
    }

    /// <summary>
    /// Each plate works on copies of the phases, so removing a phase from _receipt never touches
    /// _scenario. Each copy still points at the same target object as its original.
    /// </summary>
    private void ResetScenario()
    {
        _receipt = new List<WashingScenarioPhase>();
        foreach (WashingScenarioPhase phase in _scenario)
        {
            _receipt.Add(new WashingScenarioPhase(phase));
        }
    }

    // Use this for initialization
    void Start()
    {
        TutorialController.tutorialLocked = false;
        InteractableObjectController.Reset();
        _animals = FeedGameplayContext.Instance.FedAnimals;
        foreach (var animal in _animals)
        {
            Debug.LogFormat(">>>>> Check {0}", animal.AnimalId);
            if (FeedPlayerProgress.Instance.IsAnimalNeedWashing(animal.AnimalId))
            {
                Debug.LogFormat(">>>>> Washing for {0}", animal.AnimalId);
                var plateObject = Instantiate(_platePrefab);
                var plate = plateObject.GetComponent<WashableController>();
                plate.SetAnimal(animal);
                _plates.Add(plate);
            }
            else
            {
                Debug.LogFormat(">>>> Skip washing for {0}", animal.AnimalId);
                continue;
            }
        }

        _endMoveAction = PlateEndMoveAction;
        // If no animal needs washing, no plate is activated and no step runs from here.
        if (_plates.Count > 0)
        {
            _plates[0].Activate();
            ResetScenario();

            _plates[0].AddEndMoveAction(_endMoveAction);
        }
    }

    /// <summary>
    /// The first phase of the current plate starts once that plate has finished moving. Null is
    /// then passed to the same plate, replacing the registered action.
    /// </summary>
    private void PlateEndMoveAction()
    {
        ProcessNextStep();
        _plates[0].AddEndMoveAction(null);
    }

    protected override void ProcessTutorial()
    {
        if (_currentObject != null)
        {
            _currentObject.ShowTutorial();
        }
    }

    protected override void ProcessShake()
    {
        if (_currentObject != null)
        {
            _currentObject.Shake();
        }
    }

    public override void HideTutorial()
    {
        if (_currentObject != null)
        {
            // The tutorial timer and shake flag are reset only when there is a current object.
            _tutorialTimer = 0;
            shaked = false;
            _currentObject.HideTutorial();
        }
    }

    /// <summary>
    /// Only finishing the object that the current phase activated moves the scenario forward; any
    /// other object is rejected.
    /// </summary>
    public override bool FinishObject(InteractableObjectController interactableObject)
    {
        if (_currentObject.Id.Equals(interactableObject.Id))
        {
            ProcessNextStep();
            return true;
        }
        return false;
    }

    public override bool CheckObject(InteractableObjectController interactableObjectController)
    {
        return false;
    }

    public override bool CheckObjectAndProcess(InteractableObjectController interactableObjectController)
    {
        return false;
    }

    /// <summary>
    /// For a plate whose receipt holds phases A and B, the first call activates A and removes it,
    /// and the second does the same for B. The third call removes the plate. The next plate then
    /// waits for its own end-of-move action before its first phase starts. After the last plate,
    /// the receipt is reset and this method calls itself, which now takes the finish branch.
    /// </summary>
    public void ProcessNextStep()
    {
        if (_plates.Count > 0)
        {
            if (_receipt.Count > 0)
            {
                WashingScenarioPhase phase = _receipt[0];
                // A phase that is already activated is removed without being activated again, and
                // the current object stays as it was.
                if (!phase.activated)
                {
                    phase.Activate();
                    _currentObject = phase.targetObject;
                }
                _receipt.RemoveAt(0);
            }
            else
            {
                _plates.RemoveAt(0);
                SoundManager.Instance.PlaySound("plate_finished");
                AnalyticsManager.Instance.LogEvent("washing", "finish_plate");
                if (_plates.Count > 0)
                {
                    _plates[0].Activate();
                    ResetScenario();
                    _plates[0].AddEndMoveAction(_endMoveAction);
                }
                else
                {
                    ResetScenario();
                    ProcessNextStep();
                }
            }
            
            if (_currentObject != null)
            {
                // Invoke calls ProcessTutorial on the target by name after 1 second. After a plate
                // is removed, this still targets the previous plate's last object.
                _currentObject.Invoke("ProcessTutorial", 1f);
            }

        }
        else
        {
            if (OnGameplayFinished != null) OnGameplayFinished(true);
            FeedPlayerProgress.Instance.ResetAnimalsToWash();
            SoundManager.Instance.PlaySound("finish", false);
            StartCoroutine(LoadNextScene());
        }
    }

    /// <summary>
    /// The main menu loads only after both the cross-promo callback and the experiment callback
    /// have run. The interstitial is requested just before the load, and only when ads are enabled.
    /// </summary>
    IEnumerator LoadNextScene()
    {
        yield return new WaitForSeconds(_finishTimeout);

        CrossPromoManager.Instance.Show((result) =>
        {
            ExperimentSDKManager.Instance.Show((adsResult) =>
            {
                if (AdsManager.IsAdsEnabled)
                {
                    AdsManager.Instance.ShowAds(AdsType.Intersitial);
                }
                Project.SceneLoader.LoadScene("MainMenu", "LevelLoader", "ScreenLoader");
            });
        });
    }
}
