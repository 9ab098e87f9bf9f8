using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One item of a shop: its name, price, preview and selected mark. Its button raises tapToButton
/// with the panel itself.
/// </summary>
public class SkinItemPanel : MonoBehaviour
{
	public string itemName;
	public RawImage itemImage;
	public Text nameText;
	public Text priceText;
	public GameObject selectedMark;

	public Action<SkinItemPanel> tapToButton;

	/// <summary>
	/// The price is hidden once the item is bought.
	/// </summary>
	public void SetShopItem(ShopType type, int price, string name, string itemName, bool isBought, bool isChanged)
	{
		this.itemName = itemName;
		if (nameText)
		{
			nameText.text = name;
		}
		if (priceText)
		{
			priceText.text = price.ToString();
			priceText.gameObject.SetActive(!isBought);
		}
		SetChanged(isChanged);
	}

	/// <summary>
	/// A selected item is owned, so its price is hidden as well.
	/// </summary>
	public void SetChanged(bool isChanged)
	{
		if (selectedMark)
		{
			selectedMark.SetActive(isChanged);
		}
		if (isChanged && priceText)
		{
			priceText.gameObject.SetActive(false);
		}
	}

	public void TapToButton()
	{
		tapToButton?.Invoke(this);
	}
}
