/*
 * Runs a sequential cutting minigame where each stage in _cuttingStages must be traced in list
 * order. Init hides every stage and the final stage, shows the current one and registers this
 * object for tutorials. Each frame, Update resets the stage when the touch is released and
 * advances when the stage's Check succeeds on the touch position. After the last stage, the final
 * visual appears, a sound plays, and two seconds later Complete raises OnFinished and destroys the
 * object. The tutorial is aimed at the current stage's first and last points.
 */
using System.Collections.Generic;
using UnityEngine;
public class CuttingItemController : PrepareItemController, ITutorialHandler
{
    [SerializeField]
    protected GameObject _tutorial;
    [SerializeField]
    protected AudioClip _cutSound;
    /// <summary>
    /// Index of the stage being traced; it only increases, and reaching the list count marks
    /// completion.
    /// </summary>
    private int _stageIndex = 0;
    [SerializeField]
    private List<CuttingStage> _cuttingStages;
    [SerializeField]
    private GameObject _finalStage;
    private bool _completed = false;
    protected TutorialController _tutorialController;
    public override void Init()
    {
        TouchInputProcess.Instance.EnableTrail();
        foreach (var cutStage in _cuttingStages)
        {
            cutStage.gameObject.SetActive(false);
        }
        _finalStage.gameObject.SetActive(false);
        _cuttingStages[_stageIndex].gameObject.SetActive(true);
        _cuttingStages[_stageIndex].Init();
        TutorialController.SetTutorialObject(this);
    }
    private void Update()
    {
        if (_completed)
        {
            return;
        }
        // Stage progress is reset on every frame the touch is not pressed, before Check runs.
        if (!TouchInputProcess.Instance.Pressed)
        {
            _cuttingStages[_stageIndex].Reset();
        }
        if (_cuttingStages[_stageIndex].Check(TouchInputProcess.Instance.TouchPosition) == true)
        {
            NextStage();
        }
    }
    private void NextStage()
    {
        // Once the index reaches the count, _completed stops Update from indexing past the end of
        // the list.
        _stageIndex++;
        if (_stageIndex >= _cuttingStages.Count)
        {
            _completed = true;
            foreach (var cutStage in _cuttingStages)
            {
                cutStage.gameObject.SetActive(false);
            }
            _finalStage.SetActive(true);
            SoundManager.Instance.PlaySound(_cutSound);
            LeanTween.delayedCall(2f, Complete);
        }
        else
        {
            foreach (var cutStage in _cuttingStages)
            {
                cutStage.gameObject.SetActive(false);
            }
            _cuttingStages[_stageIndex].gameObject.SetActive(true);
            _cuttingStages[_stageIndex].Init();
        }
    }
    protected override void Complete()
    {
        TouchInputProcess.Instance.DisableTrail();
        // Finish raises OnFinished before Destroy removes the object at the end of the frame.
        Finish();
        Destroy(gameObject);
    }
    public void ShowTutorial()
    {
        if (_tutorial == null || TutorialController.tutorialLocked || _completed)
        {
            return;
        }
        var item = Instantiate(_tutorial);
        item.transform.rotation = transform.rotation;
        _tutorialController = item.GetComponent<TutorialController>();
        if (_tutorialController.Hand != null)
        {
            _tutorialController.Hand.gameObject.transform.rotation = Quaternion.identity;
        }
        _tutorialController.Init(this);
        Core.Gameplay.GameplayBase.Instance.LockTutorialTimer();
    }
    public void HideTutorial()
    {
        if (_tutorialController != null)
        {
            _tutorialController.Finish();
        }
    }
    public Sprite GetTipSprite()
    {
        return null;
    }
    public virtual Vector3 GetTutorialStart()
    {
        return _cuttingStages[_stageIndex].GetFirstPoint();
    }
    public virtual Vector3 GetTutorialEnd()
    {
        return _cuttingStages[_stageIndex].GetLastPoint();
    }
    public void Shake()
    {
    }
}
