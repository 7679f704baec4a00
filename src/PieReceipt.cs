/*
 * Pie recipe asset, created from the asset menu. It holds separate product lists for dough,
 * preparation, filling and decoration, plus a list of cap decoration items. AllProducts merges the
 * four product lists in that order without duplicates.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "PieReceipt", menuName = "PieReceipt", order = 1)]
public class PieReceipt : RecipeBase
{
    [Header("Продукты для теста:")]
    public List<ProductSettings> DoughProducts;
    [Header("Продукты для подготовки:")]
    public List<ProductSettings> PrepareProducts;
    [Header("Отдельные продукты для начинения:")]
    public List<ProductSettings> FillingProducts;
    [Header("Продукты для украшения:")]
    public List<ProductSettings> DecorationProducts;
    [Header("Декорации:")]
    public List<ItemSettings> CapDecorations;

    /// <summary>
    /// Builds a new list on every access. A product that appears in several lists is kept at its
    /// first position. Example: dough [flour, egg] and filling [egg, apple] give [flour, egg,
    /// apple]. Cap decorations are not included, and the Contains checks make the cost grow
    /// quadratically with the number of products.
    /// </summary>
    public List<ProductSettings> AllProducts
    {
        get
        {
            var products = new List<ProductSettings>();
            foreach (var product in DoughProducts)
            {
                if (!products.Contains(product))
                {
                    products.Add(product);
                }
            }
            foreach (var product in PrepareProducts)
            {
                if (!products.Contains(product))
                {
                    products.Add(product);
                }
            }
            foreach (var product in FillingProducts)
            {
                if (!products.Contains(product))
                {
                    products.Add(product);
                }
            }
            foreach (var product in DecorationProducts)
            {
                if (!products.Contains(product))
                {
                    products.Add(product);
                }
            }

            return products;
        }
    }
}
