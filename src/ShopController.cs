using System;
using UnityEngine;

/// <summary>
/// The shop screen: holds the skins, rackets and balls shops, shows one of them at a time and
/// hands its buttons on to whoever listens.
/// </summary>
public class ShopController : ShopPanel
{
	public Shop[] shops;

	public Action openMenuAction;
	public Action playAction;
	public Action prevPanelAction;
	public Action continueGameAction;

	private int currentShop;

	/// <summary>
	/// Builds each shop's items once; later calls do nothing.
	/// </summary>
	public override void Initialize()
	{
		if (initialized)
		{
			return;
		}
		initialized = true;

		foreach (var shop in shops)
		{
			shop.Init();
		}
	}

	public void OpenShop()
	{
		Select(currentShop);
	}

	/// <summary>
	/// Opens the shop at this index and closes the others.
	/// </summary>
	public override void Select(int index)
	{
		currentShop = index;
		for (int i = 0; i < shops.Length; i++)
		{
			if (i == index)
			{
				shops[i].OpenShop();
			}
			else
			{
				shops[i].CloseShop();
			}
		}
	}

	public void OpenMenu()
	{
		openMenuAction?.Invoke();
	}

	public void Play()
	{
		playAction?.Invoke();
	}

	public void PrevPanel()
	{
		prevPanelAction?.Invoke();
	}

	public void ContinueGame()
	{
		continueGameAction?.Invoke();
	}
}
