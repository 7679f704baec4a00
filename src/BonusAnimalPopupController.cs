/*
 * Shows a bonus popup. It plays a sound, activates the popup and its parent, and fills the text
 * template with the device name from a BonusPopupInfo.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BonusAnimalPopupController : PopupController
{
	public class ShowInfoAnimal : ShowInfo
	{
		public AnimalSettings animal;

		public ShowInfoAnimal() { }

		public ShowInfoAnimal(AnimalSettings animal)
		{
			this.animal = animal;
		}
	}

	[System.Serializable]
	public class ProductPlace
	{
		public RectTransform PlaceTransform;
		public List<Image> ProductImages;
		public List<Text> ProductNames;
	}

	[SerializeField]
	private Image _animalImage;
	[SerializeField]
	private Text _text;

	public override void Show(ShowInfo info)
	{
		base.Show(info);

        // Any other ShowInfo type falls back to an empty device name.
        var showInfo = new BonusPopupInfo(string.Empty);
        if (info is BonusPopupInfo)
        {
            showInfo = info as BonusPopupInfo;
        }

        SoundManager.Instance.PlaySound("lvlup_appear");
        transform.parent.gameObject.SetActive(true);

        // The text's current content serves as the format string, and DeviceName fills its
        // placeholder.
        _text.text = string.Format(_text.text, showInfo.DeviceName);

        gameObject.SetActive(true);
	}
}
