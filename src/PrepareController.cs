/*
 * Routes a product to the right preparation station by its PrepareType. Cut products go to the
 * cutting screen, with the board hidden until cutting ends; the board is then shown again to play
 * the completion animation. Grate and CutSide products are prepared on the board itself. In every
 * handled case, the board's PlayCompleteAnimation moves the result to the plate.
 */
using UnityEngine;
public class PrepareController : MonoBehaviour
{
    [SerializeField]
    private CuttingBoardController _boardController;
    [SerializeField]
    private CuttingScreenController _screenController;
    [SerializeField]
    private GameObject _bg;
    public void HideBoard()
    {
        _boardController.gameObject.SetActive(false);
    }
    public void ShowBoard()
    {
        _boardController.gameObject.SetActive(true);
    }
    public void SetProductToCut(ProductController productController, PreparePlateController preparePlateController)
    {
        // Prepare types other than Cut, Grate and CutSide set nothing up.
        if (productController.PrepareType == ProductPrepareType.Cut)
        {
            _boardController.gameObject.SetActive(false);
            _screenController.gameObject.SetActive(true);
            _screenController.SetProduct(productController, preparePlateController);
            // Subscribing after SetProduct matters because SetProduct clears the event, which
            // would drop a handler added earlier.
            _screenController.OnCuttingComplete += OnCuttingComplete;
        }
        else if (productController.PrepareType == ProductPrepareType.Grate)
        {
            _boardController.SetProduct(productController, preparePlateController);
            _boardController.OnPrepareComplete += OnPrepareComplete;
        }
        else if (productController.PrepareType == ProductPrepareType.CutSide)
        {
            _boardController.SetProduct(productController, preparePlateController);
            _boardController.OnPrepareComplete += OnPrepareComplete;
        }
    }
    private void OnPrepareComplete(ProductController productController, PreparePlateController preparePlateController)
    {
        _boardController.PlayCompleteAnimation(productController, preparePlateController);
    }
    private void OnCuttingComplete(ProductController productController, PreparePlateController preparePlateController)
    {
        _boardController.gameObject.SetActive(true);
        _screenController.gameObject.SetActive(false);
        _boardController.PlayCompleteAnimation(productController, preparePlateController);
    }
}
