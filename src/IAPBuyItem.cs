using UnityEngine;
using Project.Dialogs;

/// <summary>
/// Script: Buys a player item based on an asset
/// 
/// Attachment: Any GameObject in scene
/// </summary>
public class IAPBuyItem : MonoBehaviour {

	[SerializeField] private IAPInfo _product;

	/// <summary>
	/// Process the purchasing of this item
	/// </summary>
	public void BuyItem()
	{
		if(_product != null)
		{
			ParentalGateManager.Show(Success, null);
		}
	}

	private void Success()
	{
		AnalyticsManager.Instance.LogEvent("shop", "tap_price", _product.name);

		IAPController.Instance.BuyProductID(_product.name);
	}
}
