/*
 * Runs one feeding session. It turns the inspector scenario into a working list of phases and
 * steps, picks which object the player must use next and, when everything is done, starts the rest
 * timer and loads the washing scene. Start copies each phase and step, keeps only products the
 * player has opened, records just-opened products and calls ProcessNextStep once. Each finished
 * object leads through FinishObject or OnObjectFinished to another ProcessNextStep. That call
 * works from the front of the list, removes spent steps and phases, fires the finish events and
 * sets _currentObject, whose Id the check methods compare against.
 */
using Core.Gameplay;
using Project;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FeedGameplay : GameplayBase
{
    [SerializeField]
    private PanController _panController;

    [SerializeField]
    private BubbleController _bubbleController;

    private int _errorsCount = 0;
    [SerializeField]
    private int _errorsMaxCount = 3;
    
    /// <summary>
    /// Working list, used up from the front as the player progresses; phases and steps are copies,
    /// and each step gets its own products list.
    /// </summary>
    private List<ScenarioPhase> _receipt = new List<ScenarioPhase>();
    [SerializeField]
    private List<ScenarioPhase> _scenario = new List<ScenarioPhase>();
    [SerializeField]
    private float _finishTimeout = 2.8f;
    /// <summary>
    /// The object the player is expected to use now. The check methods and FinishObject compare Ids
    /// against it, so ProcessNextStep must set it before any of them is called.
    /// </summary>
    private InteractableObjectController _currentObject = null;

    /// <summary>
    /// Ids of products newly unlocked for this session; random and part steps choose them before
    /// making a random pick.
    /// </summary>
    List<string> _justOpenedProducts = new List<string>();
    /// <summary>
    /// For each item id, counts how many opened product objects share it; counts above one are then
    /// replaced by a random 2 to 5.
    /// </summary>
    Dictionary<string, int> _objectsCounter = new Dictionary<string, int>();

    private void Awake()
    {
        // Registered in Awake, so any object reading GameplayBase.Instance in its own Start
        // already finds this one.
        _baseInstance = this;
    }

    void Start ()
    {
        // The progress snapshot is taken before the just-opened flags are cleared below.
        FeedPlayerProgress.Instance.MakeSnapshot();
        TutorialController.tutorialLocked = false;

        _receipt = new List<ScenarioPhase>();
        InteractableObjectController.Reset();

        foreach(ScenarioPhase phase in _scenario)
        {
            ScenarioPhase scenarioPhase = new ScenarioPhase(phase);

            // setup values
            foreach(PhaseStep step in phase.steps)
            {
                PhaseStep phaseStep = new PhaseStep(step);
                // Each step gets a fresh products list, so removing picked products leaves the
                // scenario's list unchanged.
                phaseStep.products = new List<InteractableObjectController>();
                
                foreach (InteractableObjectController interactableObject in step.products)
                {
                    // Locked products are left out of the step; a step with none left is skipped
                    // later by ProcessNextStep.
                    if (FeedPlayerProgress.Instance.IsProductOpened(interactableObject))
                    {
                        phaseStep.products.Add(interactableObject);
                        if (interactableObject is ProductController)
                        {
                            (interactableObject as ProductController).SetTargets(_panController.gameObject);
                            if (!_objectsCounter.ContainsKey((interactableObject as ProductController).ProductInfo.ItemId))
                            {
                                _objectsCounter.Add((interactableObject as ProductController).ProductInfo.ItemId, 1);
                            }
                            else
                            {
                                _objectsCounter[(interactableObject as ProductController).ProductInfo.ItemId]++;
                            }
                        }
                    }

                    // The just-opened flag is read and removed from progress here whether or not
                    // the product passed the opened check.
                    if (FeedPlayerProgress.Instance.IsProductJustOpened(interactableObject.Id))
                    {
                        _justOpenedProducts.Add(interactableObject.Id);
                        FeedPlayerProgress.Instance.RemoveJustOpenedProduct(interactableObject.Id);
                    }
                }

                List<string> keys = new List<string>(_objectsCounter.Keys);
                foreach (string key in keys)
                {
                    if (_objectsCounter[key] > 1)
                    {
                        // Random.Range with ints excludes its upper bound: a count of 3 becomes 2
                        // or 3, and a count of 9 becomes 2 to 5. This loop runs after every step,
                        // so counts carried over from earlier steps are drawn again.
                        _objectsCounter[key] = Random.Range(2, Mathf.Min(_objectsCounter[key] + 1, 6));
                    }
                }

                // Part steps use only a share of their products, but at least one. A multiplier of
                // 0.5 with 5 products casts 2.5 down to 2 picks, and 0.1 with 5 products still
                // gives 1.
                phaseStep.partCount = Mathf.Max((int)(phaseStep.partMultiplier * phaseStep.products.Count), 1);
                scenarioPhase.steps.Add(phaseStep);
            }

            _receipt.Add(scenarioPhase);
        }

        ProcessNextStep();

        SoundManager.Instance.PlaySound("on_enter", true, false, false, 1.0f);
    }

    public override bool CheckObjectAndProcess(InteractableObjectController interactableObject)
    {
        // A matching object gets OnObjectFinished subscribed, so its finish event advances the
        // scenario. A second matching call for the same object adds a second subscription.
        if (_currentObject.Id.Equals(interactableObject.Id))
        {
            interactableObject.OnObjectFinished += OnObjectFinished;
            return true;
        }

        return false;
    }

    public override bool CheckObject(InteractableObjectController interactableObject)
    {
        if (_currentObject.Id.Equals(interactableObject.Id))
        {
            return true;
        }

        return false;
    }

    private void OnObjectFinished(string id) {
        Debug.Log(id);
        ProcessNextStep();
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
        if(_currentObject != null)
        {
            // Resetting the timer and the shaken flag restarts the wait before the next hint or
            // shake.
            _tutorialTimer = 0;
            shaked = false;
            _currentObject.HideTutorial();
        }
    }

    public override bool FinishObject(InteractableObjectController interactableObject)
    {     
        if (_currentObject.Id.Equals(interactableObject.Id))
        {
            ProcessNextStep();
            return true;         
        }

        return false;
    }

    /// <summary>
    /// Takes the next object from the front of the list. Linear steps hand out products in order.
    /// Random and part steps pick a random remaining product, but take a just-opened one instead
    /// (the last in the list if there are several), and stop after randomCount or partCount picks
    /// even if products remain. An exhausted step or phase is removed and the method calls itself,
    /// so one call may pass several empty steps and phases before setting _currentObject.
    /// </summary>
    public void ProcessNextStep()
    {
        if (_receipt.Count > 0)
        {
            List<PhaseStep> steps = _receipt[0].steps;

            // A phase is activated once, the first time it reaches the front.
            if (!_receipt[0].activated)
            {
                _receipt[0].Activate();
            }

            if (steps.Count > 0)
            {
                switch (steps[0].stepType)
                {
                    case StepType.Linear:
                        if (steps[0].products.Count > 0)
                        {
                            _currentObject = steps[0].products[0];
                            steps[0].products.RemoveAt(0);
                        }
                        else
                        {
                            steps.RemoveAt(0);
                            ProcessNextStep();
                            return;
                        }
                        break;
                    case StepType.Random:
                        
                        // For example, with randomCount 2 over 4 products, two random products are
                        // required, and then the step is dropped with two products unused.
                        if (steps[0].products.Count > 0 && steps[0].randomCount > steps[0].currentStep)
                        {
                            int newRandom = Random.Range(0, steps[0].products.Count);

                            foreach (ProductController product in steps[0].products)
                            {
                                if (_justOpenedProducts.Contains(product.Id))
                                {
                                    newRandom = steps[0].products.IndexOf(product);
                                }
                            }
                            _currentObject = steps[0].products[newRandom];
                            steps[0].products.RemoveAt(newRandom);
                            steps[0].currentStep += 1;
                        }
                        else
                        {
                           steps.RemoveAt(0);
                           ProcessNextStep();
                           return;
                        }

                        break;
                    case StepType.Part:

                        if (steps[0].products.Count > 0 && steps[0].partCount > steps[0].currentStep)
                        {
                            int newRandom = Random.Range(0, steps[0].products.Count);

                            foreach (ProductController product in steps[0].products)
                            {
                                if (_justOpenedProducts.Contains(product.Id))
                                {
                                    newRandom = steps[0].products.IndexOf(product);
                                }
                            }

                            _currentObject = steps[0].products[newRandom];
                            steps[0].products.RemoveAt(newRandom);
                            steps[0].currentStep += 1;
                        }
                        else
                        {
                            steps.RemoveAt(0);
                            ProcessNextStep();
                            return;
                        }

                        break;
                }

                if (_currentObject != null)
                {
                    // Unity's Invoke calls the method by name after a one-second delay, so the
                    // current object must have a ProcessTutorial method.
                    _currentObject.Invoke("ProcessTutorial", 1f);                    
                }

                if(_currentObject != null && _currentObject is ProductController)
                {
                    _bubbleController.ShowBubble((_currentObject as ProductController).BubbleSprite);
                }
            }
            else
            {
                // The phase-finished event fires with the phase id before the phase is removed.
                InvokeGameplayPhaseFinished(_receipt[0].id, true);
                Debug.Log("Finish phase with id: " + _receipt[0].id);
                _bubbleController.HideBubble();
                _receipt.RemoveAt(0);
                ProcessNextStep();
            }
        }
        else
        {
            // With no phases left the session is complete: the gameplay-finished event fires, the
            // rest timer starts and the scene load begins.
            InvokeGameplayFinished(true);
            FeedGameplayContext.Instance.CompleteFeeding(GetTimerValue());
            _bubbleController.HideBubble();
            StartCoroutine(LoadNextScene());
        }
    }

    /// <summary>
    /// Waits the finish timeout, 2.8 seconds by default, before showing an interstitial when ads
    /// are enabled and loading the washing scene.
    /// </summary>
    private IEnumerator LoadNextScene()
    {
        yield return new WaitForSeconds(_finishTimeout);

        if (AdsManager.IsAdsEnabled)
        {
            AdsManager.Instance.ShowAds(Core.Services.AdsType.Intersitial);
        }

        SceneLoader.LoadScene("Washing", "LevelLoader", "ScreenLoader");
    }

    /// <summary>
    /// Rest time grows with the number of opened animals, capped at ten. Three opened animals give
    /// 160 × 3 = 480 seconds; ten or more give 1600 seconds plus a random 180 to 599 seconds.
    /// </summary>
    private int GetTimerValue()
    {
        int baseTime = 10 * 16; // 160 seconds to 1 animal
        int bonusTime = 0;
        int animalCount = Mathf.Min(FeedPlayerProgress.Instance.OpenedAnimalsCount, 10);

        if (FeedPlayerProgress.Instance.OpenedAnimalsCount >= 10)
        {
            bonusTime = UnityEngine.Random.Range(3 * 60, 10 * 60); // add bonus time for run lost after 10
        }

        int waitTime = baseTime * animalCount + bonusTime; 
        
        return waitTime;
    }
}
