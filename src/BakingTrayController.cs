/*
 * A pie tray that follows the cooking flow. Dough ingredients register through AddDoughPoduct.
 * Each one that finishes fades in its ingredient stage, and the last one fades in the dough.
 * Fillings are stacked by ApplyInner, and caps and decorations are swapped in. Baking and ready
 * states are shown through the CapDecoration. In the Feeding stage SetMode unlocks the tray, which
 * can then be dragged. Releasing it over the animal hides it, plays the animal's feed animation
 * and finishes the gameplay; releasing it elsewhere sends it back to its start position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BakingTrayController : InteractableObjectController, IInputHandler, IDecoratable
{
    [SerializeField]
    private GameObject _dough;

    /// <summary>
    /// Stage currently shown. It is assigned inside SetStage's delayed callback, not at the call.
    /// </summary>
    private GameObject _currentDoughStage;
    [SerializeField]
    private GameObject _thinStage;
    [SerializeField]
    private GameObject _flourStage;
    [SerializeField]
    private GameObject _eggsStage;
    [SerializeField]
    private GameObject _sugarStage;
    [SerializeField]
    private GameObject _saltStage;
    [SerializeField]
    private GameObject _milkStage;

    private GameObject _decoration;

    [SerializeField]
    private CapDecoration _cap;

    [SerializeField]
    private GameObject _innerParent;

    private RecipeBase _recipe;

    private PieCookingStage _currentStage;

    [SerializeField]
    private GameObject _feedingPivot;
    [SerializeField]
    private Vector3 _feedingScale;

    [SerializeField]
    private string _id;

    private bool _isAboveAnimal;
    private bool _isTouched;

    /// <summary>
    /// Sorting-order boost for the next filling. It grows by one per filling prefab.
    /// </summary>
    private int _sortingOffset;
    /// <summary>
    /// Guards ShowDough so the dough transition runs only once.
    /// </summary>
    private bool _activated;

    private List<ProductController> _doughProducts = new List<ProductController>();

    [SerializeField]
    private float _doughAnimationTime = 0.5f;

    /// <summary>
    /// Called by each registered product's OnObjectFinished. The last remaining product shows the
    /// dough instead of its own stage, so with Flour and Egg registered, finishing Flour shows the
    /// flour stage and finishing Egg shows the dough.
    /// </summary>
    public void OnDoughtItemComplete(string objectId)
    {
        var product = _doughProducts.Find(x => x.Id == objectId);
        if (product != null)
        {
            product.OnObjectFinished -= OnDoughtItemComplete;
            _doughProducts.Remove(product);
        }

        // An unknown id removes nothing but still reaches this check.
        if (_doughProducts.Count <= 0)
        {
            ShowDough();
        }
        else
        {
            switch (objectId)
            {
                case "Flour":
                    ShowFlour();
                    break;
                case "Egg":
                    ShowEggs();
                    break;
                case "Sugar":
                    ShowSugar();
                    break;
                case "Salt":
                    ShowSalt();
                    break;
                case "Milk":
                    ShowMilk();
                    break;
            }
        }
    }

    private void ShowFlour()
    {
        SetStage(_flourStage);
    }

    private void ShowEggs()
    {
        SetStage(_eggsStage);
    }

    private void ShowSugar()
    {
        SetStage(_sugarStage);
    }

    private void ShowSalt()
    {
        SetStage(_saltStage);
    }

    private void ShowMilk()
    {
        SetStage(_milkStage);
    }
    /// <summary>
    /// Fades out the current stage and fades the new one in from alpha 0 over _doughAnimationTime.
    /// The stage needs a SpriteRenderer.
    /// </summary>
    private void SetStage(GameObject stage, float delay = 0)
    {
        LeanTween.delayedCall(delay, () =>
        {
            if (_currentDoughStage != null)
            {
                HideStage(_currentDoughStage);
            }
            stage.SetActive(true);
            var spriteRenderer = stage.GetComponent<SpriteRenderer>();
            var color = spriteRenderer.color;
            color.a = 0;
            spriteRenderer.color = color;
            LeanTween.alpha(stage.gameObject, 1, _doughAnimationTime);

            _currentDoughStage = stage;
        });
    }

    private void HideStage(GameObject stage, float delay = 0)
    {
        LeanTween.delayedCall(delay, () =>
        {
            // The stage is deactivated only after its fade-out completes.
            LeanTween.alpha(stage.gameObject, 0, _doughAnimationTime).setOnComplete(() => {
                stage.SetActive(false);
            });
        });
    }

    /// <summary>
    /// The recipe is only stored and handed back by GetRecipe.
    /// </summary>
    public void SetRecipe(RecipeBase recipe)
    {
        _recipe = recipe;
    }

    public void ShowDough()
    {
        if (_activated)
            return;
        _activated = true;
        SetStage(_dough);
        // The thin stage is faded out as the dough appears.
        HideStage(_thinStage);
    }

    /// <summary>
    /// Hides the fillings so that only the cap shows.
    /// </summary>
    public void ShowCap()
    {
        _innerParent.gameObject.SetActive(false);
        _cap.gameObject.SetActive(true);
    }

    public void ShowBaking(Vector3 point)
    {
        // Uses the spriteRenderer field from the base class. The tray sprite is hidden while the
        // stove cap is shown and is restored by ShowReady.
        spriteRenderer.enabled = false;

        _innerParent.gameObject.SetActive(false);

        _dough.gameObject.SetActive(false);
        _cap.SetBaking(point);
        // Locked so the tray can't be dragged while baking.
        IsLocked = true;
    }

    public void ShowReady()
    {
        spriteRenderer.enabled = true;
        _dough.gameObject.SetActive(false);
        _cap.SetBaked();
    }

    public void ApplyInner(ProductController productController)
    {
        // Products without a baking-tray prefab add no filling and leave the sorting offset
        // unchanged.
        var stage = productController.GetBakingTrayPrefab();
        if (stage != null)
        {
            var spawnedStage = Instantiate(stage, _innerParent.transform, false);
            var stageRenderers = spawnedStage.GetComponentsInChildren<SpriteRenderer>();

            // GetComponentsInChildren returns an empty array rather than null, so the offset grows
            // for every spawned filling. For example, the first filling keeps its sorting orders,
            // the second gets +1 and the third +2, so later fillings draw above earlier ones.
            if (stageRenderers != null)
            {
                foreach (var stageRenderer in stageRenderers)
                {
                    stageRenderer.sortingOrder += _sortingOffset;
                }

                _sortingOffset++;
            }
        }

    }

    public void ApplyCap(CapDecoration capDecoration)
    {
        if (_cap != null)
        {
            // Destroy takes effect at the end of the frame, so the old cap is deactivated to hide
            // it at once.
            _cap.gameObject.SetActive(false);
            Destroy(_cap.gameObject);
        }

        // The new cap is placed at the tray's origin.
        _cap = Instantiate(capDecoration, transform, false);
        _cap.transform.localPosition = Vector3.zero;
    }

    public void ApplyDecoration(GameObject decoration)
    {
        if (_decoration != null)
        {
            _decoration.SetActive(false);
            Destroy(_decoration);
        }

        // Spawned at the prefab's local position under the tray.
        _decoration = Instantiate(decoration, transform, false);
    }

    public RecipeBase GetRecipe()
    {
        return _recipe;
    }

    public void SetMode(PieCookingStage currentStage)
    {
        _currentStage = currentStage;

        // Only the Feeding stage unlocks the tray. It then snaps to the feeding pivot and scale,
        // ready to be dragged to the animal.
        if (_currentStage == PieCookingStage.Feeding)
        {
            IsLocked = false;
            transform.position = _feedingPivot.transform.position;
            transform.localScale = _feedingScale;
        }
        else
        {
            IsLocked = true;
        }
    }

    public override string Id => _id;

    public void OnTouchStarted(Vector2 position)
    {
        // A touch counts only when it starts on an unlocked tray, and OnDrag and OnTouchFinished
        // require that flag.
        if (IsLocked)
            return;

        _isTouched = true;
        PauseTutorial();
    }

    public void OnTouchFinished()
    {
        if (IsLocked || !_isTouched)
            return;

        // The flag is set by AnimalController's trigger callbacks.
        if (_isAboveAnimal)
        {
            gameObject.SetActive(false);
            AnimalController.Instance.PlayFinishAnimation();
            Core.Gameplay.GameplayBase.Instance.Finish();
        }
        else
        {
            // _startPosition comes from the base class. The tutorial paused at touch start resumes
            // here.
            StartCoroutine(MoveToPosition(_startPosition, true));
            ContinueTutorial();
        }

        _isTouched = false;
    }

    public void OnDrag(Vector2 previousPosition, Vector2 currentPosition)
    {
        if (IsLocked || !_isTouched)
            return;

        // Keeps the tray's own z so its draw depth does not change while dragging.
        transform.position = new Vector3(currentPosition.x, currentPosition.y, transform.position.z);
    }

    public void OnHold(Vector2 position)
    {
        if (IsLocked)
            return;
    }

    public void SetAboveAnimal(bool state)
    {
        _isAboveAnimal = state;
    }

    /// <summary>
    /// Activate belongs to the base class and is separate from the _activated dough flag.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        Activate();
    }

    /// <summary>
    /// The product is unsubscribed again in OnDoughtItemComplete once it finishes.
    /// </summary>
    public void AddDoughPoduct(ProductController product)
    {
        _doughProducts.Add(product);
        product.OnObjectFinished += OnDoughtItemComplete;
    }

    public Sprite GetTutorialSprite()
    {
        // Needs the current cap's ready cap to carry a SpriteRenderer.
        return _cap.ReadyCap.GetComponent<SpriteRenderer>().sprite;
    }
}
