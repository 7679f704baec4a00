/*
 * Runs a cutting minigame where every stage is visible at once and the player may cut them in any
 * order. With no stage selected, Update picks the stage whose endpoint is nearest the touch and
 * accepts it if CheckForInitRoute succeeds. With a stage selected, it resets that stage on release
 * and calls NextStage when Check succeeds. NextStage pushes the cut pieces and the remaining
 * parallel stages away from the cut line for half a second, then removes the cut stage. When none
 * remain, it hides all stages, plays a sound and calls Complete two seconds later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class CuttingParallelItemController : PrepareItemController, ITutorialHandler
{
    [SerializeField]
    protected GameObject _tutorial;
    [SerializeField]
    protected AudioClip _cutSound;
    [SerializeField]
    private List<CuttingStage> _cuttingStages;
    /// <summary>
    /// Working copy of _cuttingStages holding the stages still to cut; the serialized list stays
    /// whole so every stage can be hidden at the end.
    /// </summary>
    private List<CuttingStage> _activeStages;
    [SerializeField]
    private List<GameObject> _cuttingPieces;
    [SerializeField]
    private float _itemsDelta = 0.1f;
    /// <summary>
    /// True during the half-second separation tween, which blocks all input handling in Update.
    /// </summary>
    private bool _isAnimating = false;
    /// <summary>
    /// Stage currently being traced, or null when the player has not yet started on one.
    /// </summary>
    private CuttingStage _cuttingStage;
    protected TutorialController _tutorialController;
    public override void Init()
    {
        TouchInputProcess.Instance.EnableTrail();
        _activeStages = new List<CuttingStage>(_cuttingStages);
        foreach (var cutStage in _activeStages)
        {
            cutStage.gameObject.SetActive(true);
            cutStage.Init();
        }
        TutorialController.SetTutorialObject(this);
    }
    private void Update()
    {
        if (_isFinished || _isAnimating)
        {
            return;
        }
        // Releasing the touch abandons the selected stage, so the next press can choose a
        // different one.
        if (!TouchInputProcess.Instance.Pressed && _cuttingStage != null)
        {
            _cuttingStage.Reset();
            _cuttingStage = null;
        }
        if (_cuttingStage != null)
        {
            if (_cuttingStage.Check(TouchInputProcess.Instance.TouchPosition) == true)
            {
                NextStage();
            }
        }
        else
        {
            Vector3 pos = TouchInputProcess.Instance.TouchPosition;
            // Starting at 100 also caps the search: a stage qualifies only if one of its endpoints
            // is closer than 100 units to the touch. For example, endpoints at distances 0.3 and 2
            // score that stage 0.3.
            float minDist = 100f;
            CuttingStage stage = null;
            foreach (var cutStage in _activeStages)
            {
                float currentDist = Mathf.Min((cutStage.GetFirstPoint() - pos).magnitude, (cutStage.GetLastPoint() - pos).magnitude);
                if (minDist > currentDist)
                {
                    stage = cutStage;
                    minDist = currentDist;
                }
            }
            // Only the nearest stage is tested, so a press that starts closer to another stage's
            // endpoint will not select this one.
            if (stage != null && stage.CheckForInitRoute(pos) == true)
            {
                _cuttingStage = stage;
            }
        }
    }
    private void NextStage()
    {
        if (_activeStages.Count > 0)
        {
            _isAnimating = true;
            foreach (var cutPiece in _cuttingPieces)
            {
                // Pieces left of a vertical cut move left, and the rest move right by _itemsDelta;
                // horizontal cuts split pieces down and up the same way. A stage that is neither
                // vertical nor horizontal moves nothing.
                if (_cuttingStage.StageType == CutStageType.Vertical)
                {
                    if (cutPiece.transform.position.x < _cuttingStage.transform.position.x)
                    {
                        LeanTween.moveX(cutPiece, cutPiece.transform.position.x - _itemsDelta, 0.5f);
                    }
                    else
                    {
                        LeanTween.moveX(cutPiece, cutPiece.transform.position.x + _itemsDelta, 0.5f);
                    }
                }
                else if (_cuttingStage.StageType == CutStageType.Horizontal)
                {
                    if (cutPiece.transform.position.y < _cuttingStage.transform.position.y)
                    {
                        LeanTween.moveY(cutPiece, cutPiece.transform.position.y - _itemsDelta, 0.5f);
                    }
                    else
                    {
                        LeanTween.moveY(cutPiece, cutPiece.transform.position.y + _itemsDelta, 0.5f);
                    }
                }
            }
            foreach (var cutStage in _activeStages)
            {
                if (cutStage == _cuttingStage)
                {
                    continue;
                }
                // Only stages with the same orientation as the cut are shifted, using the same
                // side rule as the pieces; crossing stages stay where they are.
                if (_cuttingStage.StageType == CutStageType.Vertical && cutStage.StageType == CutStageType.Vertical)
                {
                    if (cutStage.transform.position.x < _cuttingStage.transform.position.x)
                    {
                        LeanTween.moveX(cutStage.gameObject, cutStage.transform.position.x - _itemsDelta, 0.5f);
                    }
                    else
                    {
                        LeanTween.moveX(cutStage.gameObject, cutStage.transform.position.x + _itemsDelta, 0.5f);
                    }
                }
                else if (_cuttingStage.StageType == CutStageType.Horizontal && cutStage.StageType == CutStageType.Horizontal)
                {
                    if (cutStage.transform.position.y < _cuttingStage.transform.position.y)
                    {
                        LeanTween.moveY(cutStage.gameObject, cutStage.transform.position.y - _itemsDelta, 0.5f);
                    }
                    else
                    {
                        LeanTween.moveY(cutStage.gameObject, cutStage.transform.position.y + _itemsDelta, 0.5f);
                    }
                }
            }
            // The stage is removed only after the 0.5 second tween, so input stays blocked until
            // the pieces settle. If it was the last stage, _isFinished stops Update and Complete
            // follows two seconds later.
            LeanTween.delayedCall(0.5f, () =>
            {
                _isAnimating = false;
                _activeStages.Remove(_cuttingStage);
                if (_activeStages.Count <= 0)
                {
                    _isFinished = true;
                    foreach (var cutStage in _cuttingStages)
                    {
                        cutStage.gameObject.SetActive(false);
                    }
                    SoundManager.Instance.PlaySound(_cutSound);
                    LeanTween.delayedCall(2f, Complete);
                }
                _cuttingStage.gameObject.SetActive(false);
                _cuttingStage = null;
            });
        }
    }
    /// <summary>
    /// Unlike CuttingItemController, this does not destroy the object; it only hides the trail and
    /// raises OnFinished.
    /// </summary>
    protected override void Complete()
    {
        TouchInputProcess.Instance.DisableTrail();
        Finish();
    }
    public void ShowTutorial()
    {
        if (_tutorial == null || TutorialController.tutorialLocked || _isFinished)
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
    public void Shake()
    {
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
        // The tutorial demonstrates the first stage still in _activeStages.
        return _activeStages[0].GetFirstPoint();
    }
    public virtual Vector3 GetTutorialEnd()
    {
        return _activeStages[0].GetLastPoint();
    }
    private void OnDrawGizmos()
    {
        // Editor markers: draws a small red cross, 0.2 units wide, at each cut piece and skips
        // unassigned entries.
        if (_cuttingPieces == null)
        {
            return;
        }
        Gizmos.color = Color.red;
        foreach (var piece in _cuttingPieces)
        {
            if (piece == null)
            {
                continue;
            }
            var position = piece.transform.position;
            Gizmos.DrawLine(position + new Vector3(-0.1f, 0f, 0f), position + new Vector3(0.1f, 0f, 0f));
            Gizmos.DrawLine(position + new Vector3(0f, -0.1f, 0f), position + new Vector3(0f, 0.1f, 0f));
        }
    }
}
