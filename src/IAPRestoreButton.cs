/*
 * Public hook for a UI button that asks the store to restore purchases.
 */
using Project;
using UnityEngine;

public class IAPRestoreButton : MonoBehaviour
{
	public void Restore () 
	{
		IAPController.Instance.RestorePurchases();
	}
}
