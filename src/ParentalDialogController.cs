/*
 * Runs a small addition puzzle as a popup. Start shows a random sum, buttons report answers
 * through ProcessParental, and a right answer closes the popup and runs the success callback from
 * the ParentalPopupShowInfo saved in Show. A wrong answer plays a short rotation wobble, during
 * which every answer is ignored. Cancel runs the optional cancel callback and closes.
 */
using Project.Dialogs;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ParentalDialogController : PopupController {

    private int _leftNumber;
    private int _rightNumber;

    [SerializeField]     
    private Text _taskLabel;

    private bool _isAnimating = false;

    private ParentalPopupShowInfo _showInfo;

    protected void Start () {
        _leftNumber = UnityEngine.Random.Range(1, 9);
        // Int Range excludes its max, so left is 1..8 and right is 1..(9 - left), keeping the sum
        // in 2..9; for example, left 8 gives Range(1, 2), so right is 1 and the sum is 9.
        _rightNumber = UnityEngine.Random.Range(1, (10-_leftNumber));        
        _taskLabel.text = string.Format("{0}+{1}=?", _leftNumber, _rightNumber);
    }

    public override void Show(ShowInfo info)
    {
        base.Show(info);
        // The cast throws InvalidCastException for any other ShowInfo type.
        _showInfo = (ParentalPopupShowInfo)info;
    }

    public void ProcessParental(int value){
        if(_isAnimating){
            return;
        }

        if(value == (_leftNumber+_rightNumber)){
            Close();
            _showInfo.SuccesCallback();
        }else{
            Shake();
        }
    }

    public void Cancel(){
        if(_showInfo.CancelCallback != null){
            _showInfo.CancelCallback();
        }
        Close();
    }

    void Shake()
    {
        _isAnimating = true;
        // Rotates to 5, then -5, then back to 0 degrees over 0.4 s in total, and clears
        // _isAnimating only when the last step completes.
        LeanTween.rotate(this.gameObject, new Vector3(0, 0, 5), 0.1f).setOnComplete(() => {
            LeanTween.rotate(this.gameObject, new Vector3(0, 0, -5), 0.2f).setOnComplete(() => {
                LeanTween.rotate(this.gameObject, new Vector3(0, 0, 0), 0.1f).setOnComplete(() => {
                    _isAnimating = false;
                });
            });
        });
    }
}
