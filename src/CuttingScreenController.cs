/*
 * Spawns a product's cutting item at the cut point and reports when it is done. SetProduct clears
 * any previous OnCuttingComplete listeners, instantiates the prepare prefab, initializes it and
 * subscribes to it. OnFinished unsubscribes and raises OnCuttingComplete with the stored product
 * and plate.
 */
using System;
using UnityEngine;
public class CuttingScreenController : MonoBehaviour
{
    public event Action<ProductController, PreparePlateController> OnCuttingComplete;
    [SerializeField]
    private GameObject _cutPoint;
    private ProductController _productController;
    private PreparePlateController _preparePlateController;
    private CuttingItemController _cuttingController;
    public void SetProduct(ProductController productController, PreparePlateController preparePlateController)
    {
        OnCuttingComplete = null;
        _productController = productController;
        _preparePlateController = preparePlateController;
        GameObject productObject = _productController.GetPreparePrefab();
        // The prepare prefab must carry a CuttingItemController, since the component is used
        // straight away.
        _cuttingController = Instantiate(productObject, _cutPoint.transform.position, Quaternion.identity).GetComponent<CuttingItemController>();
        _cuttingController.Init();
        _cuttingController.OnFinished += OnFinished;
    }
    private void OnFinished()
    {
        if (_cuttingController != null)
        {
            _cuttingController.OnFinished -= OnFinished;
        }
        OnCuttingComplete?.Invoke(_productController, _preparePlateController);
    }
}
