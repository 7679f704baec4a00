using System;

/// <summary>
/// Прогресс по ингредиенту
/// </summary>
[Serializable]
public class ProductProgress
{
    /// <summary>
    /// Продукт открыт
    /// </summary>
    public bool isOpened;
    /// <summary>
    /// Продукт введен в игру впервые
    /// </summary>
    public bool isJustOpened;
    /// <summary>
    /// Идентификатор продукта
    /// </summary>
    public string productId;

	public ProductProgress(string productId)
	{
		isOpened = true;
        isJustOpened = false;
        this.productId = productId;
	}

    public ProductProgress(ItemSettings product, bool justOpened)
    {
        isOpened = true;
        isJustOpened = justOpened;
        productId = product.ItemId;
    }
}
