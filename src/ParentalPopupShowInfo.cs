/*
 * Popup show info that carries the success callback and an optional cancel callback for
 * ParentalDialogController.
 */
using System;

public class ParentalPopupShowInfo : PopupController.ShowInfo
{
    public Action SuccesCallback;
    public Action CancelCallback;
}
