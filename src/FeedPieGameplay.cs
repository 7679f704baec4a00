/*
 * Runs a pie-cooking minigame as a stage machine held in CurrentStage. The flow is select
 * ingredients, dough, prepare on plates, filling, cap choice, baking, decoration, then feeding.
 * Awake picks a recipe and filters its product lists down to products the player has opened. Start
 * instantiates products into scene spots and wires the plate events. ProcessNextStep is re-entered
 * after each finished interaction: in the Select stage it consumes the "Tmp" working copies one
 * item at a time, while plate, filling item, stove and button callbacks drive the later stages.
 * _currentObjects holds what the player may use now, and the tutorial pointer follows it; reaching
 * Complete reports the result and loads the next scene.
 */
using Core.Gameplay;
using Core.Services;
using Project;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Registers itself as the shared gameplay instance in Awake and answers the base class's object
/// checks against _currentObjects.
/// </summary>
public class FeedPieGameplay : GameplayBase
{
    [SerializeField]
    private BubbleController _bubbleController;
    [SerializeField]
    private ProductObjectsPanelController _decoPanel;
    [SerializeField]
    private CapsObjectsPanelController _capsPanel;
    [SerializeField]
    private GameObject _spotsParent;
    [SerializeField]
    private GameObject _bigTableSpotsParent;
    [SerializeField]
    private StoveController _stove;
    [SerializeField]
    private GameObject _tableBig;
    [SerializeField]
    private GameObject _tableSmall;
    [SerializeField]
    private GameObject _tableDeco;
    [SerializeField]
    private GameObject _commonBackground;
    [SerializeField]
    private BakingTrayController _bakingPotObject;
    [SerializeField]
    private List<PreparePlateController> _preparePlates;
    [SerializeField]
    private PrepareController _prepareController;
    [SerializeField]
    private GameObject _nextStepButton;
    [SerializeField]
    private List<Transform> _fillingProductsPosition;
    [SerializeField]
    private List<ProductSettings> _allProducts;
    [SerializeField]
    private float _finishTimeout = 2.8f;
    [SerializeField]
    private List<PieReceipt> _receipts = new List<PieReceipt>();
    /// <summary>
    /// Horizontal range that SetPreparePlateCount divides evenly among the remaining plates.
    /// </summary>
    [SerializeField]
    private float _platesXMin;
    [SerializeField]
    private float _platesXMax;

    private PieReceipt _currentReceipt;
    /// <summary>
    /// Spots for products whose location is not Table; _bigTableSpots takes Table products.
    /// </summary>
    private readonly List<SpotController> _spots = new List<SpotController>();
    private readonly List<SpotController> _bigTableSpots = new List<SpotController>();
    private List<InteractableObjectController> _currentObjects;
    private List<ProductSettings> _doughProducts;
    /// <summary>
    /// The Tmp lists are working queues emptied as steps finish, while the originals stay intact
    /// for later lookups.
    /// </summary>
    private List<ProductSettings> _doughProductsTmp;
    private List<ProductSettings> _prepareProducts;
    private List<ProductSettings> _prepareProductsTmp;
    private List<ProductSettings> _fillingProducts;
    private List<ProductSettings> _fillingProductsTmp;
    private List<ItemSettings> _capProducts;
    private List<ProductSettings> _decorationProducts;
    private List<ProductSettings> _decorationProductsTmp;
    /// <summary>
    /// Opened catalog products the recipe does not use; they are placed last, only into leftover
    /// spots.
    /// </summary>
    private List<ProductSettings> _otherProducts;
    private List<ProductSettings> _allOpenedProducts;
    private List<ProductController> _productInstances;
    private List<string> _justOpenedProducts = new List<string>();
    private List<GameObject> _caps;
    private PieCookingStage _currentStage;
    /// <summary>
    /// The setter also shows the next-step button only in Decorate and CapSelect, the only stages
    /// NextStep acts on.
    /// </summary>
    private PieCookingStage CurrentStage
    {
        get
        {
            return _currentStage;
        }
        set
        {
            _currentStage = value;
            _nextStepButton.SetActive(_currentStage == PieCookingStage.Decorate || _currentStage == PieCookingStage.CapSelect);
        }
    }

    private List<FillingItemController> _fillingItems;
    /// <summary>
    /// Lets CheckSelect call StartDough only once, even when the decoration queue was empty from
    /// the start.
    /// </summary>
    private bool _doughtStarted;

    private void Awake()
    {
        _baseInstance = this;
        _spots.AddRange(_spotsParent.GetComponentsInChildren<SpotController>());
        _bigTableSpots.AddRange(_bigTableSpotsParent.GetComponentsInChildren<SpotController>());
        _fillingItems = new List<FillingItemController>();

        // A recipe qualifies when at least one of its prepare products is opened; the break stops
        // a recipe from being added twice.
        List<PieReceipt> receiptsWithOpenedProducts = new List<PieReceipt>();
        foreach (var receipt in _receipts)
        {
            foreach (var product in receipt.PrepareProducts)
            {
                if (FeedPlayerProgress.Instance.IsProductOpened(product.ItemId))
                {
                    receiptsWithOpenedProducts.Add(receipt);
                    break;
                }
            }
        }
        if (receiptsWithOpenedProducts.Count > 0)
        {
            // Random.Range with ints excludes the upper bound, so any index in the list can be
            // picked. For example, if only one of three recipes qualifies, it is always chosen.
            _currentReceipt = receiptsWithOpenedProducts[Random.Range(0, receiptsWithOpenedProducts.Count)];
            Debug.Log("Pie recipe selected from opened products receipts: " + _currentReceipt.name);
        }
        else
        {
            _currentReceipt = _receipts[Random.Range(0, _receipts.Count)];
            Debug.Log("No opened products receipts. Pie recipe selected from AllRecipes: " + _currentReceipt.name);
        }
        _bakingPotObject.SetRecipe(_currentReceipt);
        _bakingPotObject.SetMode(CurrentStage);
        // Dough products are used unfiltered, unlike the prepare, filling, decoration and cap
        // lists below.
        _doughProducts = _currentReceipt.DoughProducts;
        _doughProductsTmp = new List<ProductSettings>(_doughProducts);
        _prepareProducts = _currentReceipt.PrepareProducts.FindAll(x => FeedPlayerProgress.Instance.IsProductOpened(x.ItemId));
        _prepareProductsTmp = new List<ProductSettings>(_prepareProducts);
        _fillingProducts = _currentReceipt.FillingProducts.FindAll(x => FeedPlayerProgress.Instance.IsProductOpened(x.ItemId));
        _fillingProductsTmp = new List<ProductSettings>(_fillingProducts);
        _decorationProducts = _currentReceipt.DecorationProducts.FindAll(x => FeedPlayerProgress.Instance.IsProductOpened(x.ItemId));
        _decorationProductsTmp = new List<ProductSettings>(_decorationProducts);
        // A decoration product that is also a prepare product is asked for once, in the prepare
        // queue, instead of twice during Select.
        _decorationProductsTmp.RemoveAll(x => _prepareProductsTmp.Contains(x));
        _otherProducts = _allProducts.FindAll(x => FeedPlayerProgress.Instance.IsProductOpened(x.ItemId));
        _allOpenedProducts = new List<ProductSettings>();
        // Each FindAll runs before its AddRange, so duplicates are removed only across lists, not
        // within one. A product in both the dough and prepare lists appears once.
        _allOpenedProducts.AddRange(_doughProducts.FindAll(x => !_allOpenedProducts.Contains(x)));
        _allOpenedProducts.AddRange(_prepareProducts.FindAll(x => !_allOpenedProducts.Contains(x)));
        _allOpenedProducts.AddRange(_fillingProducts.FindAll(x => !_allOpenedProducts.Contains(x)));
        _allOpenedProducts.AddRange(_decorationProducts.FindAll(x => !_allOpenedProducts.Contains(x)));
        _otherProducts = _otherProducts.FindAll(x => !_allOpenedProducts.Contains(x));

        _capProducts = new List<ItemSettings>(_currentReceipt.CapDecorations.FindAll(x => FeedPlayerProgress.Instance.IsProductOpened(x.ItemId)));

        // Preloads prefabs under these folders; GetLoadedResource in Start and PrepareCapResources
        // reads from this cache.
        ResourcesManager.Instance.PrepareProducts(_allOpenedProducts, "Pie/");
        ResourcesManager.Instance.PrepareProducts(_otherProducts, "Pie/");
        ResourcesManager.Instance.PrepareItems(_capProducts, "PieCaps/");
    }

    private void Start()
    {
        // The snapshot is taken before any progress is changed below, such as removing just-opened
        // flags.
        FeedPlayerProgress.Instance.MakeSnapshot();
        CurrentStage = PieCookingStage.Select;
        TutorialController.tutorialLocked = false;
        InteractableObjectController.Reset();

        _productInstances = new List<ProductController>();

        // Products are grouped by size and location so that big ones are placed before smaller
        // ones. A non-strict small product may take a larger spot, so this order keeps large spots
        // for large items.
        List<ProductSettings> bigFridgeProducts = _allOpenedProducts.FindAll(x => x.Size == ProductSize.Big && x.Location == ProductLocation.Fridge);
        List<ProductSettings> bigShelfProducts = _allOpenedProducts.FindAll(x => x.Size == ProductSize.Big && x.Location == ProductLocation.Shelf);
        List<ProductSettings> bigTableProducts = _allOpenedProducts.FindAll(x => x.Size == ProductSize.Big && x.Location == ProductLocation.Table);
        List<ProductSettings> mediumFridgeProducts = _allOpenedProducts.FindAll(x => x.Size == ProductSize.Medium && x.Location == ProductLocation.Fridge);
        List<ProductSettings> mediumShelfProducts = _allOpenedProducts.FindAll(x => x.Size == ProductSize.Medium && x.Location == ProductLocation.Shelf);
        List<ProductSettings> mediumTableProducts = _allOpenedProducts.FindAll(x => x.Size == ProductSize.Medium && x.Location == ProductLocation.Table);
        List<ProductSettings> smallFridgeProducts = _allOpenedProducts.FindAll(x => x.Size == ProductSize.Small && x.Location == ProductLocation.Fridge);
        List<ProductSettings> smallShelfProducts = _allOpenedProducts.FindAll(x => x.Size == ProductSize.Small && x.Location == ProductLocation.Shelf);
        List<ProductSettings> smallTableProducts = _allOpenedProducts.FindAll(x => x.Size == ProductSize.Small && x.Location == ProductLocation.Table);

        ProcessSpots(bigFridgeProducts, _spots);
        ProcessSpots(bigShelfProducts, _spots);
        // Table products go to the big-table spots; fridge and shelf products share _spots.
        ProcessSpots(bigTableProducts, _bigTableSpots);
        ProcessSpots(mediumFridgeProducts, _spots);
        ProcessSpots(mediumShelfProducts, _spots);
        ProcessSpots(mediumTableProducts, _bigTableSpots);
        ProcessSpots(smallFridgeProducts, _spots);
        ProcessSpots(smallShelfProducts, _spots);
        ProcessSpots(smallTableProducts, _bigTableSpots);
        ProcessSpots(_otherProducts, _spots);

        PrepareCapResources();

        foreach (var product in _decorationProducts)
        {
            var productController = GetProductInstance(product.ItemId);
            // A product that found no free spot has no instance, so the lookup can return null.
            if (productController != null)
            {
                productController.SetTargetForDecoration(_bakingPotObject);
            }
        }


        int prepareCount = _prepareProducts.Count;
        // Plates are trimmed before the event subscriptions below, so removed plates get no
        // handler.
        SetPreparePlateCount(prepareCount);
        foreach (var preparePlate in _preparePlates)
        {
            preparePlate.SetActive(false);
            preparePlate.OnComplete += OnPreparePlateComplete;
        }
        foreach (var preparePlate in _preparePlates)
        {
            preparePlate.SetActive(true);
            preparePlate.SetMode(PieCookingStage.Select);
        }
        List<GameObject> plates = new List<GameObject>();
        foreach (var plate in _preparePlates)
        {
            plates.Add(plate.gameObject);
        }

        // A prepare product can be dropped on any plate.
        foreach (var item in _prepareProducts)
        {
            var productObject = GetProductInstance(item.ItemId);
            productObject.SetTargets(plates);
        }

        // Dough products target the baking tray and stay hidden until StartDough shows them.
        foreach (var item in _doughProducts)
        {
            var productObject = GetProductInstance(item.ItemId);
            productObject.SetTargets(_bakingPotObject.gameObject);
            productObject.gameObject.SetActive(false);
        }

        // Clears the just-opened flag only for products that actually got an instance in the
        // scene.
        foreach (var product in _productInstances)
        {
            product.Activate(string.Empty);
            if (FeedPlayerProgress.Instance.IsProductJustOpened(product.Id))
            {
                FeedPlayerProgress.Instance.RemoveJustOpenedProduct(product.Id);
            }
        }
        // An empty id consumes nothing; the call only sets the first current object through
        // CheckSelect.
        ProcessNextStep(string.Empty);
        SoundManager.Instance.PlaySound("on_enter");
    }

    private void PrepareCapResources()
    {
        _caps = new List<GameObject>();
        // One cap prefab per opened cap item, in recipe order; CompleteFilling treats an empty
        // list as "skip cap selection".
        foreach (var cap in _capProducts)
        {
            _caps.Add(ResourcesManager.Instance.GetLoadedResource(cap));
        }
    }

    private void SetPreparePlateCount(int count)
    {
        var platesToRemove = new List<PreparePlateController>();

        // Keeps the first count plates; the rest are deactivated, then removed in a separate pass
        // so the list is not changed while it is indexed.
        for (int i = 0; i < _preparePlates.Count; i++)
        {
            if (i >= count)
            {
                _preparePlates[i].SetActive(false);
                platesToRemove.Add(_preparePlates[i]);
            }
        }
        foreach (var item in platesToRemove)
        {
            _preparePlates.Remove(item);
        }

        // Each plate is centred in an equal slot. For example, with min -3, max 3 and two plates,
        // the width is 3 and the x values are -1.5 and 1.5. With zero plates the loop does not
        // run, so the quotient is never used.
        float placeWidth = (_platesXMax - _platesXMin) / _preparePlates.Count;
        for (int i = 0; i < _preparePlates.Count; i++)
        {
            var pos = _preparePlates[i].transform.position;
            pos.x = _platesXMin + placeWidth / 2 + placeWidth * i;
            _preparePlates[i].transform.position = pos;
        }
    }

    private void ProcessSpots(List<ProductSettings> products, List<SpotController> targetSpots)
    {
        List<ProductSettings> productsToProcess = new List<ProductSettings>(products);
        // OrderByDescending on a bool puts strict products first, since they fit fewer spots than
        // flexible ones.
        productsToProcess = productsToProcess.OrderByDescending(x => x.StrictAllowedSize).ToList();
        foreach (var product in productsToProcess)
        {
            var productObject = ResourcesManager.Instance.GetLoadedResource(product);
            List<SpotController> freeSpots;
            if (product.StrictAllowedSize)
            {
                // Strict products need an exact size match; others accept any spot whose size enum
                // value is at least theirs. The location must match in both cases.
                freeSpots = targetSpots.FindAll(x => x.IsFree && x.Size == product.Size && x.Location == product.Location);
            }
            else
            {
                freeSpots = targetSpots.FindAll(x => x.IsFree && x.Size >= product.Size && x.Location == product.Location);
            }
            if (freeSpots.Count <= 0)
            {
                // A product with no free matching spot is skipped and gets no instance at all.
                continue;
            }
            var spot = freeSpots[Random.Range(0, freeSpots.Count)];
            if (productObject == null)
            {
                Debug.LogError("Null object founded!!! " + product.ItemId);
                continue;
            }
            // The prefab may hold several ProductControllers, and all of them are registered as
            // instances.
            var productGO = Instantiate(productObject, spot.transform);
            var productControllers = productGO.GetComponentsInChildren<ProductController>();
            if (productControllers != null)
            {
                _productInstances.AddRange(productControllers);
            }
            spot.SetProduct(productGO);
        }
    }

    private void OnPrepareProductAdded(ProductController productController)
    {
        // A null argument comes from OnPreparePlateComplete when no plate work is left; it only
        // triggers the completion check.
        if (productController != null)
        {
            _bakingPotObject.ApplyInner(productController);
        }
        // The filling step is complete only when every plate and every spawned filling item
        // reports ApplingComleted.
        bool complete = true;
        foreach (PreparePlateController plate in _preparePlates)
        {
            if (!plate.ApplingComleted)
            {
                complete = false;
                break;
            }
        }
        foreach (var fillingItem in _fillingItems)
        {
            if (!fillingItem.ApplingComleted)
            {
                complete = false;
                break;
            }
        }

        if (complete)
        {
            foreach (PreparePlateController plate in _preparePlates)
            {
                plate.SetActive(false);
            }
            // Both calls are scheduled 2 seconds out, and the second one's completion moves on to
            // CompleteFilling.
            LeanTween.delayedCall(2f, CompletePlacingInner);
            LeanTween.delayedCall(2f, CompletePlacingInner).setOnComplete(() => CompleteFilling());
        }
        else
        {
            // Otherwise, points the tutorial at a random plate or filling item that has not yet
            // been emptied into the tray.
            var platesToProcess = _preparePlates.FindAll(x => !x.ApplingComleted).ToArray();
            var itemsToProcess = _fillingItems.FindAll(x => !x.ApplingComleted).ToArray();
            List<InteractableObjectController> objectsToList = new List<InteractableObjectController>();
            objectsToList.AddRange(platesToProcess);
            objectsToList.AddRange(itemsToProcess);
            if (objectsToList.Count > 0)
            {
                TutorialController.SetTutorialObject(objectsToList[Random.Range(0, objectsToList.Count)]);
            }
        }
    }

    private void CompleteFilling()
    {
        CurrentStage = PieCookingStage.CapSelect;

        // With caps available, the player picks one and ends the stage with the next-step button
        // (NextStep then CompleteCapSelect); with none, baking starts at once.
        if (_caps.Count > 0)
        {
            _capsPanel.Show();
            _tableDeco.SetActive(true);
            _capsPanel.SetItems(_caps, _bakingPotObject);
            _bakingPotObject.SetMode(CurrentStage);
            TutorialController.SetTutorialObject(null);
        }
        else
        {
            CompleteCapSelect();
        }

        // Refreshes the bubble; in CapSelect there is no product to show.
        ProcessNextStep();
    }

    private void CompleteCapSelect()
    {
        _capsPanel.Clear();
        _capsPanel.Hide();

        _tableDeco.SetActive(false);
        _nextStepButton.SetActive(false);
        // Swaps to the small table while baking; CompleteBaking swaps back.
        _tableBig.gameObject.SetActive(false);
        _tableSmall.gameObject.SetActive(true);
        // The stove calls CompleteBaking when baking finishes.
        _stove.InsertCakeAndBake(this._bakingPotObject, CompleteBaking);
    }

    private void CompletePlacingInner()
    {
        _bakingPotObject.ShowCap();
    }

    private void CompleteBaking()
    {
        _tableBig.gameObject.SetActive(true);
        _tableSmall.gameObject.SetActive(false);

        CurrentStage = PieCookingStage.Decorate;
        // Only instances whose settings are opened decoration products; with none, decoration is
        // skipped.
        var decoObjects = _productInstances.FindAll(x => _decorationProducts.Contains(x.ProductInfo));
        if (decoObjects.Count > 0)
        {
            _decoPanel.Show();
            _tableDeco.SetActive(true);
            _decoPanel.SetItems(decoObjects);
            _bakingPotObject.SetMode(CurrentStage);
            TutorialController.SetTutorialObject(null);
        }
        else
        {
            CompleteDecoration();
        }
        ProcessNextStep();
    }

    /// <summary>
    /// Switches the scene to feeding: the baking tray becomes the only current object and the
    /// tutorial target. The round ends when Finish sets Complete.
    /// </summary>
    private void CompleteDecoration()
    {
        CurrentStage = PieCookingStage.Feeding;
        _bakingPotObject.SetMode(CurrentStage);
        _decoPanel.Clear();
        _decoPanel.Hide();
        _tableDeco.SetActive(false);

        _tableBig.gameObject.SetActive(false);
        _tableSmall.gameObject.SetActive(true);
        // Moves the small table to the Background sorting layer for the feeding view.
        _tableSmall.GetComponent<SpriteRenderer>().sortingLayerName = "Background";
        _stove.gameObject.SetActive(false);
        _commonBackground.SetActive(true);
        _bubbleController.HideBubble();
        TutorialController.SetTutorialObject(_bakingPotObject);
        SetCurrentObject(_bakingPotObject);
        _bakingPotObject.SetMode(CurrentStage);
        ProcessNextStep();
    }

    /// <summary>
    /// Called by plates as each finishes its preparation, and with null from StartPrepare to
    /// evaluate the starting state. All plates are reactivated first, since
    /// OnPlateProductReadyToCut deactivated them during cutting.
    /// </summary>
    private void OnPreparePlateComplete(PreparePlateController plate)
    {
        bool complete = true;
        Core.Gameplay.GameplayBase.Instance.UnlockTutorialTimer();

        foreach (var item in _preparePlates)
        {
            item.Activate();
        }
        foreach (PreparePlateController item in _preparePlates)
        {
            if (!item.PrepareComleted)
            {
                complete = false;
                break;
            }
        }
        // With zero plates the loop finds nothing unfinished, so a recipe without opened prepare
        // products goes straight to Filling.
        if (complete)
        {
            _prepareController.HideBoard();
            CurrentStage = PieCookingStage.Filling;

            foreach (PreparePlateController preparePlate in _preparePlates)
            {
                preparePlate.SetMode(CurrentStage);
                preparePlate.OnProductAdded += OnPrepareProductAdded;
            }

            _bakingPotObject.gameObject.SetActive(true);
            // One filling item is spawned per filling product that has a prefab, at a random
            // unused position. Products without a prefab or a free position are skipped.
            foreach (var fillingItem in _fillingProductsTmp)
            {
                var item = GetProductInstance(fillingItem.ItemId);
                var prefab = item.GetFillingPrefab();
                if (prefab != null)
                {
                    var spots = _fillingProductsPosition.FindAll(x => x.gameObject.activeSelf);
                    if (spots.Count > 0)
                    {
                        var spot = spots[Random.Range(0, spots.Count)];
                        spot.gameObject.SetActive(false);
                        var fillingItemInstance = Instantiate(prefab, spot.position, Quaternion.identity).GetComponent<FillingItemController>();
                        fillingItemInstance.Init(item, _bakingPotObject.gameObject);
                        fillingItemInstance.OnProductAdded += OnPrepareProductAdded;
                        _fillingItems.Add(fillingItemInstance);
                    }
                }
            }
            ProcessNextStep();
            var itemsToProcess = _preparePlates.FindAll(x => !x.ApplingComleted).ToArray();
            // If every plate is already emptied, the completion check runs at once instead of
            // waiting for a drop.
            if (itemsToProcess.Length > 0){ 
                TutorialController.SetTutorialObject(itemsToProcess[Random.Range(0, itemsToProcess.Length)]);
            }
            else
            {
                OnPrepareProductAdded(null);
            }
        }
        else
        {
            // This branch runs only when some plate is unfinished, so the array is never empty
            // here.
            var itemsToProcess = _preparePlates.FindAll(x => !x.PrepareComleted).ToArray();
            TutorialController.SetTutorialObject(itemsToProcess[Random.Range(0, itemsToProcess.Length)]);
        }
    }

    public override bool CheckObjectAndProcess(InteractableObjectController interactableObject)
    {
        // On a match, subscribes to the object's finish event, which leads back to
        // ProcessNextStep.
        if (_currentObjects.Exists(x => x.Id.Equals(interactableObject.Id)))
        {
            interactableObject.OnObjectFinished += OnObjectFinished;
            return true;
        }
        return false;
    }

    public void NextStep()
    {
        // CompleteDecoration sets the stage to Feeding, so the CapSelect check cannot also fire in
        // the same call.
        if (CurrentStage == PieCookingStage.Decorate)
        {
            CompleteDecoration();
        }
        if (CurrentStage == PieCookingStage.CapSelect)
        {
            CompleteCapSelect();
        }
    }

    public override bool CheckObject(InteractableObjectController interactableObject)
    {
        // Same test as CheckObjectAndProcess, but it tolerates a null list and subscribes to
        // nothing.
        if (_currentObjects != null && _currentObjects.Exists(x => x.Id.Equals(interactableObject.Id)))
        {
            return true;
        }
        return false;
    }

    private bool CheckObjectById(string productId)
    {
        // Used by CheckSelect to see whether the front prepare product is one of the current
        // objects.
        if (_currentObjects != null && _currentObjects.Exists(x => x.Id.Equals(productId)))
        {
            return true;
        }
        return false;
    }

    private void OnObjectFinished(string id)
    {
        Debug.Log(id);
        ProcessNextStep(id);
    }

    protected override void ProcessTutorial()
    {
        if (TutorialController.CurrentTutorialObject != null)
        {
            TutorialController.CurrentTutorialObject.ShowTutorial();
        }
    }

    protected override void ProcessShake()
    {
        if (TutorialController.CurrentTutorialObject != null)
        {
            TutorialController.CurrentTutorialObject.Shake();
        }
    }

    public override void HideTutorial()
    {
        if (TutorialController.CurrentTutorialObject != null)
        {
            // The base timer and shake flag are reset only when there is a tutorial object to
            // hide.
            _tutorialTimer = 0;
            shaked = false;
            TutorialController.CurrentTutorialObject.HideTutorial();
        }
    }

    public override bool FinishObject(InteractableObjectController interactableObject)
    {
        if (_currentObjects.Exists(x => x.Id.Equals(interactableObject.Id)))
        {
            ProcessNextStep(interactableObject.Id);
            return true;
        }
        return false;
    }

    public void ProcessNextStep(string lastObjectId = "")
    {
        // Before Complete, this updates the stage logic and shows the current product's bubble
        // sprite, if the current object is a product.
        if (CurrentStage != PieCookingStage.Complete)
        {
            CheckSelect(lastObjectId);
            CheckPrepare(lastObjectId);

            if (CurrentObject != null && CurrentObject is ProductController)
            {
                _bubbleController.ShowBubble((CurrentObject as ProductController).BubbleSprite);
            }
            else
            {
                _bubbleController.HideBubble();
            }
        }
        else
        {
            // The finish branch reports success, passes the computed timer to the feeding context,
            // frees the loaded resources and loads the next scene after a delay.
            InvokeGameplayFinished(true);
            FeedGameplayContext.Instance.CompleteFeeding(GetTimerValue());
            _bubbleController.HideBubble();
            ResourcesManager.Instance.UnloadAll();
            StartCoroutine(LoadNextScene());
        }
    }

    public InteractableObjectController CurrentObject
    {
        get
        {
            // Returns null before anything is set or when the list is empty; otherwise the first
            // entry.
            if (_currentObjects == null || _currentObjects.Count == 0)
            {
                return null;
            }
            return _currentObjects[0];
        }
    }

    private void CheckSelect(string lastObjectId)
    {
        // Select runs sub-steps in order: prepare queue, decoration queue, starting the dough, the
        // dough queue, and then a delayed switch to Prepare.
        if (CurrentStage == PieCookingStage.Select)
        {
            if (_prepareProductsTmp.Count > 0)
            {
                // The front item is consumed whenever it is already current. For queue [A,B], the
                // first call only sets A; A finishing removes A and sets B; B finishing empties
                // the queue.
                if (CheckObjectById(_prepareProductsTmp[0].ItemId))
                {
                    _prepareProductsTmp.RemoveAt(0);
                    if (_prepareProductsTmp.Count <= 0)
                    {
                        // When the prepare queue empties, decoration products are retargeted from
                        // the tray to the plates.
                        List<GameObject> plates = new List<GameObject>();
                        foreach (PreparePlateController item in _preparePlates)
                        {
                            plates.Add(item.gameObject);
                        }
                        foreach (var item in _decorationProducts)
                        {
                            var productObject = GetProductInstance(item.ItemId);
                            productObject.SetTargets(plates);
                        }
                    }
                }
                if (_prepareProductsTmp.Count > 0)
                {
                    SetCurrentObject(GetProductInstance(_prepareProductsTmp[0].ItemId));
                }
                else
                {
                    // Re-enters so the next sub-step starts in the same call.
                    ProcessNextStep();
                }
            }
            else if (_decorationProductsTmp.Count > 0)
            {
                if (CurrentObject != null)
                {
                    // Compares by settings, so a match means the current object is the front
                    // decoration product. On first entry the current object is still the last
                    // prepare product.
                    if ((CurrentObject as ProductController).ProductInfo == _decorationProductsTmp[0])
                    {
                        _decorationProductsTmp.RemoveAt(0);
                        if (_decorationProductsTmp.Count <= 0)
                        {
                            // After the last decoration item, the dough starts; the recursive call
                            // then reaches the dough branch because _doughtStarted is set.
                            StartDough();
                        }
                    }
                }

                if (_decorationProductsTmp.Count > 0)
                {
                    SetCurrentObject(GetProductInstance(_decorationProductsTmp[0].ItemId));
                }
                else
                {
                    ProcessNextStep();
                }
            }
            else if (!_doughtStarted)
            {
                StartDough();
                ProcessNextStep();
            }
            else if (_doughProductsTmp.Count > 0)
            {
                if (CurrentObject != null)
                {
                    // Dough items are consumed by the id of the object that just finished, so they
                    // can be done in any order.
                    if (_doughProductsTmp.Exists(x => x.ItemId == lastObjectId))
                    {
                        _doughProductsTmp.RemoveAll(x => x.ItemId == lastObjectId);
                    }
                }
                if (_doughProductsTmp.Count > 0)
                {
                    // All remaining dough instances become current together.
                    SetCurrentProducts(GetProductInstances(_doughProductsTmp));
                }
                else
                {
                    ProcessNextStep();
                }
            }
            else
            {
                // After the dough, waits 3 seconds, then hides the tray and starts the Prepare
                // stage.
                LeanTween.delayedCall(3.0f, () =>
                {
                    _bakingPotObject.gameObject.SetActive(false);
                    StartPrepare();
                });
            }
        }
    }

    private List<ProductController> GetProductInstances(List<ProductSettings> doughProductsTmp)
    {
        // Can return several controllers per product, since one prefab may hold more than one.
        return _productInstances.FindAll(x => doughProductsTmp.Contains(x.ProductInfo));
    }

    private void StartDough()
    {
        _doughtStarted = true;
        _bakingPotObject.gameObject.SetActive(true);
        _commonBackground.gameObject.SetActive(false);
        _stove.gameObject.SetActive(true);
        _tableBig.gameObject.SetActive(true);
        _tableSmall.gameObject.SetActive(false);
        HideProducts();
        DeactivateProducts();

        // The Tmp list is still full here, so every dough product is shown on sorting order 3,
        // activated and handed to the tray.
        foreach (var item in _doughProductsTmp)
        {
            var productController = GetProductInstance(item.ItemId);
            productController.SetSortingOrder(3);
            productController.gameObject.SetActive(true);
            productController.Activate();
            _bakingPotObject.AddDoughPoduct(productController);
        }
    }

    private void StartPrepare()
    {
        CurrentStage = PieCookingStage.Prepare;
        // Leaves a single null entry, so CurrentObject returns null and the bubble is hidden.
        SetCurrentObject(null);
        _commonBackground.gameObject.SetActive(false);
        _stove.gameObject.SetActive(true);
        _tableBig.gameObject.SetActive(true);
        _tableSmall.gameObject.SetActive(false);
        _bakingPotObject.gameObject.SetActive(false);
        HideProducts();
        DeactivateProducts();
        _prepareController.ShowBoard();
        foreach (var preparePlate in _preparePlates)
        {
            preparePlate.SetMode(PieCookingStage.Prepare);
            // Plates report products ready to cut through OnPlateProductReadyToCut.
            preparePlate.OnProductReady += OnPlateProductReadyToCut;
        }
        if (_preparePlates.Count > 0)
        {
            TutorialController.SetTutorialObject(_preparePlates[Random.Range(0, _preparePlates.Count)]);
        }
        // Evaluates the plates right away; with no plates this moves straight on to Filling.
        OnPreparePlateComplete(null);
    }

    private void HideProducts()
    {
        foreach (var item in _productInstances)
        {
            item.gameObject.SetActive(false);
        }
    }

    private void SetCurrentObject(InteractableObjectController product)
    {
        if (_currentObjects == null)
        {
            _currentObjects = new List<InteractableObjectController>();
        }
        // Replaces the current set with just this object and points the tutorial at it.
        _currentObjects.Clear();
        _currentObjects.Add(product);
        TutorialController.SetTutorialObject(product);
    }

    private void SetCurrentProducts(List<ProductController> objects)
    {
        if (_currentObjects == null)
        {
            _currentObjects = new List<InteractableObjectController>();
        }
        _currentObjects.Clear();
        List<InteractableObjectController> productControllers = new List<InteractableObjectController>();
        foreach (var item in objects)
        {
            productControllers.Add(item);
        }
        _currentObjects.AddRange(productControllers);
        // The tutorial points at one random entry among the given products.
        TutorialController.SetTutorialObject(_currentObjects[Random.Range(0, _currentObjects.Count)]);
    }

    private void DeactivateProducts()
    {
        foreach (var item in _productInstances)
        {
            item.Deactivate();
        }
    }

    private void OnPlateProductReadyToCut(ProductController productController, PreparePlateController preparePlateController)
    {
        // Locks this plate and deactivates all plates while the board cuts, so only one product is
        // cut at a time. OnPreparePlateComplete reactivates them.
        preparePlateController.IsLocked = true;
        _prepareController.SetProductToCut(productController, preparePlateController);
        foreach (var item in _preparePlates)
        {
            item.Deactivate();
        }
    }

    private ProductController GetProductInstance(string productId)
    {
        // Returns the first instance whose settings carry this id, or null when the product was
        // never placed.
        return _productInstances.Find(x => x.ProductInfo.ItemId == productId);
    }

    private void CheckPrepare(string lastObjectId)
    {
        if (CurrentStage == PieCookingStage.Prepare)
        {
        }
    }

    private IEnumerator LoadNextScene()
    {
        // The delay lets the finish state show before the optional interstitial and the load of
        // the washing scene.
        yield return new WaitForSeconds(_finishTimeout);
        if (AdsManager.IsAdsEnabled)
        {
            AdsManager.Instance.ShowAds(AdsType.Intersitial);
        }
        SceneLoader.LoadScene("Washing", "LevelLoader", "ScreenLoader");
    }

    private int GetTimerValue()
    {
        // The result is 160 per opened animal, counted up to 10. At 10 or more animals a random
        // 180 to 599 is added (the int upper bound is excluded). For example, 3 animals give 480,
        // and 12 give 1600 plus the random part, 1780 to 2199.
        const int timePerOpenedAnimal = 160;
        int randomPeriod = 0;   // Random period.
        int openedAnimalsCount = Mathf.Min(FeedPlayerProgress.Instance.OpenedAnimalsCount, 10);    // How many different Animals opened.
        if (FeedPlayerProgress.Instance.OpenedAnimalsCount >= 10)
        {
            randomPeriod = Random.Range(180, 600);
        }

        int gamePeriod = timePerOpenedAnimal * openedAnimalsCount + randomPeriod;
        return gamePeriod;
    }

    public override void Finish()
    {
        // Setting Complete makes the next ProcessNextStep take its finish branch.
        CurrentStage = PieCookingStage.Complete;
        ProcessNextStep();
    }
}
