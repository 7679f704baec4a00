/*
 * Hosts a preparation item on the board and, once it finishes, moves a completed version onto a
 * plate. SetProduct spawns the item at the grate point and subscribes to its OnFinished.
 * OnFinished unsubscribes and raises OnPrepareComplete with the stored product and plate, after
 * which a caller runs PlayCompleteAnimation. SetProduct clears all OnPrepareComplete subscribers,
 * so listeners must subscribe after calling it.
 */
using System;
using UnityEngine;
public class CuttingBoardController : MonoBehaviour
{
    public event Action<ProductController, PreparePlateController> OnPrepareComplete;
    [SerializeField]
    private GameObject _gratePoint;
    private ProductController _productController;
    private PreparePlateController _preparePlateController;
    private PrepareItemController _prepareController;
    public void PlayCompleteAnimation(ProductController productController, PreparePlateController preparePlateController)
    {
        // Without a dedicated completion prefab, the prepare item itself is reused, so it needs a
        // CutCompleteController for the animation to run.
        GameObject prefab = productController.GetCompletePreparePrefab();
        GameObject item = null;
        if (prefab != null)
        {
            item = Instantiate(prefab, _gratePoint.transform.position, Quaternion.identity);
        }
        else
        {
            item = _prepareController.gameObject;
        }
        CutCompleteController completeController = item.GetComponent<CutCompleteController>();
        if (completeController != null)
        {
            completeController.SetTargetScale(productController.GetPrepareCompleteScale());
            // After a 2 second delay, the item moves to the plate over 1 second while the tween
            // ratio drives the completion effect. On arrival, the plate takes the item and the
            // item switches to plate mode.
            LeanTween.move(item, preparePlateController.transform.position, 1f).setOnUpdateRatio((ratio1, ratio2) =>
                {
                    completeController.SetCompleteRatio(ratio1);
                }).setDelay(2f).setOnComplete(() =>
                {
                    preparePlateController.CompletePrepare(item);
                    completeController.InitPlateMode();
                });
        } else
        {
            Debug.LogError("No CutCompleteController attached to cut complete prefab!");
        }
    }
    public void SetProduct(ProductController productController, PreparePlateController preparePlateController)
    {
        OnPrepareComplete = null;
        _productController = productController;
        _preparePlateController = preparePlateController;
        GameObject productObject = _productController.GetPreparePrefab();
        _prepareController = Instantiate(productObject, _gratePoint.transform.position, Quaternion.identity).GetComponent<PrepareItemController>();
        _prepareController.Init();
        _prepareController.OnFinished += OnFinished;
    }
    private void OnFinished()
    {
        if (_prepareController != null)
        {
            _prepareController.OnFinished -= OnFinished;
        }
        OnPrepareComplete?.Invoke(_productController, _preparePlateController);
    }
}
