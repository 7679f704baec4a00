/*
 * Level-up popup. From a LevelShowInfo it shows the level name and the level's animal at its
 * configured height. It shows the level's product images with localized names, in a layout chosen
 * by how many products the level has.
 */
using Project.Controllers;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LevelPopupController : PopupController {

    /// <summary>
    /// One layout for each product count, each with matching image and name slots.
    /// </summary>
    [Serializable]
    public class ProductPlace {
        public RectTransform PlaceTransform;
        public List<Image> ProductImages;
        public List<Text> ProductNames;
    }

    public class LevelShowInfo : ShowInfo {
        public OpenStep Level;
    }

    [SerializeField]
    private Image _animalImage;

    [SerializeField]
    private Text _levelCountText;

    [SerializeField]
    private ProductPlace[] _productPlaces;

    /// <summary>
    /// base.Show activates the popup, registers it with navigation and turns on the shade before
    /// the content is filled in.
    /// </summary>
    public override void Show(ShowInfo info)
    {
        base.Show(info);
        
        var levelShowInfo = new LevelShowInfo();
        if (info as LevelShowInfo != null)
        {
            levelShowInfo = info as LevelShowInfo;
        }
        
        _levelCountText.text = levelShowInfo.Level.name;

        var productCount = levelShowInfo.Level.products.Count;
        // The index is the count minus one, so a level with 3 products uses _productPlaces[2]. The
        // array needs an entry for each count, and the level needs at least one product.
        var productPlace = _productPlaces[productCount - 1];
        productPlace.PlaceTransform.gameObject.SetActive(true);
        
        SoundManager.Instance.PlaySound("lvlup_appear", false, false, false, 1f);
        transform.parent.gameObject.SetActive(true);
        gameObject.SetActive(true);

        _animalImage.sprite = levelShowInfo.Level.animal.Image;
        _animalImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(_animalImage.GetComponent<RectTransform>().anchoredPosition.x, levelShowInfo.Level.animal.LevelPopupYpos);
        // Runs after the sprite is assigned, so the Image resizes to the new animal sprite.
        _animalImage.SetNativeSize();

        // Slots are filled by position: product i fills image i and name i. The level must have at
        // least as many products as the layout has images.
        for (int i = 0; i < productPlace.ProductImages.Count; i++)
        {
            productPlace.ProductNames[i].text = LocalizationController.GetText(levelShowInfo.Level.products[i].ItemId);
            
            var image = productPlace.ProductImages[i];
            image.sprite = levelShowInfo.Level.products[i].Image;
        }
    }
}
