/*
 * Builds the ball skin shop from a cloud sheet and keeps the player's choice in the save. Init
 * spawns a preview model for each entry in balls and reads the sheet rows. It pairs each row with
 * a save row by position, creates a panel per row, gives each panel its own render texture from
 * its model's camera, and sizes the content. A tap on a panel goes to BuySkin, which equips an
 * owned skin or charges for a new one first. SetNewSkin then writes states 1 and 2 to the save and
 * reports the new name through ChangeItemNameAction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BallsShop : Shop
{
	/// <summary>
	/// Designer list of skin names and model prefab assets; Init spawns an instance of each.
	/// </summary>
	public BallPrefab[] balls;

	[Header("Prefabs:")]
	public SkinItemPanel ShopItemPrefab;
	public RenderTexture ExampleTexture;
	
    
	[Header("Root for content:")]
	public Transform rootWindowTransform;
    
	/// <summary>
	/// Sheet rows keyed by exact name and added in sheet order; SetNewSkin walks the keys in that
	/// same order to line up with save rows. A repeated name in the sheet makes Add throw.
	/// </summary>
	public Dictionary<string, BallCloudData> ballsDictionary = new Dictionary<string, BallCloudData>();
	public Dictionary<string, SkinItemPanel> shopItemsDictionary = new Dictionary<string, SkinItemPanel>();
    
	/// <summary>
	/// Keyed by the normalized name; holds the spawned instances, not the assets listed in balls.
	/// </summary>
	private Dictionary<string, BallPrefab> modelsDictionary = new Dictionary<string, BallPrefab>();
	/// <summary>
	/// Name of the equipped skin; BuySkin uses it to find the panel to unmark, and SetNewSkin uses
	/// it to find the row to reset.
	/// </summary>
	private string currentSkinName = string.Empty;

	public override void Init()
	{
		if (balls.Length > 0)
		{
			int index = 0;
			foreach (var skin in balls)
			{
				// Normalizes the name into the lookup key, e.g. "Red ball-2" becomes "RED_BALL_2";
				// sheet names must normalize to the same key for the preview lookup below.
				string key = skin.name.Replace(" ", "_").Replace("-", "_").Trim().ToUpper();
				// Spreads the models 10 units apart on x at z 400, so the third model (index 2)
				// sits at (120, 0, 400).
				GameObject model = Instantiate(skin.prefab, new Vector3(100f + (index * 10f), 0f, 400f),
					Quaternion.identity);
				modelsDictionary.Add(key, new BallPrefab(skin.name, model));
                
				index++;
			}
		}
        
		// Without a SheetsManager the sheet name falls back to "balls".
		sheetName = SheetsManager.Instance ? SheetsManager.Instance.sheetsList.BallsSheet : "balls";
        
		var skinsArray = CloudSheetsManager.ReadSheet<BallCloudData>(RandomIDsChunk.CloudBalanceId, sheetName);
        
		if (skinsArray != null && skinsArray.Length > 0)
		{
			int index = 0;
			foreach (var skin in skinsArray)
			{
				bool change = false;
				string skinName = skin.name;
				
				ballsDictionary.Add(skinName, skin);

				// Save rows are matched by position, not name, so the sheet order must match the
				// save order. A sheet row past the end of the save gets a new row of state 0. State
				// 0 means not owned, 1 owned, 2 equipped. A price of 0 counts as owned.
				if (index >= SaveManager.Instance.saveCell.balls.Length)
				{
					Array.Resize(ref SaveManager.Instance.saveCell.balls, index + 1);
					SaveManager.Instance.saveCell.balls[index] = new BallData { name = skin.name, price = skin.price };
				}
				skin.isBought = skin.price == 0 || SaveManager.Instance.saveCell.balls[index].state >= 1;

				// If no row has state 2, currentSkinName stays empty until the first equip tap.
				if (SaveManager.Instance.saveCell.balls[index].state == RacketData.State.Used)
				{
					currentSkinName = skin.name;
					change = true;
				}
				
				// With no root or no panel prefab, no panels are made, shopItemsDictionary stays
				// empty, and the preview and layout steps below are skipped.
				if(rootWindowTransform && ShopItemPrefab)
				{
					SkinItemPanel itemPanel = Instantiate(ShopItemPrefab, rootWindowTransform);
					if (itemPanel != null)
					{
						itemPanel.gameObject.SetActive(true);
						itemPanel.SetShopItem(shopType, skin.price, skin.name, skinName, skin.isBought, false);

						// Only owned skins get SetChanged, and it is true only for the row whose
						// save state is 2.
						if (skin.isBought)
						{
							itemPanel.SetChanged(change);
						}
                        
						shopItemsDictionary.Add(skin.name, itemPanel);
    
					}
				}
				
				index++;
			}

			if (shopItemsDictionary.Count > 0)
			{
				// This second pass runs after every panel exists, so each row can find its panel
				// by name.
				foreach (var skin in ballsDictionary.Values)
				{
					if (skin != null)
					{
						SkinItemPanel itemPanel = shopItemsDictionary[skin.name];
						if (itemPanel != null)
						{
							if (itemPanel.itemImage && ExampleTexture && modelsDictionary.Count > 0)
							{
								string key = skin.name.Replace(" ", "_").Replace("-", "_").Trim().ToUpper();
								// Once any model exists, every sheet name needs a model with the
								// same key, or this lookup throws.
								Camera camera = modelsDictionary[key].prefab.GetComponentInChildren<Camera>(true);
								if (camera)
								{
									// Each panel gets its own texture that copies the size, depth
									// and format of ExampleTexture, so the previews don't draw
									// into one shared target.
									camera.targetTexture = new RenderTexture(ExampleTexture.width,ExampleTexture.height,ExampleTexture.depth,ExampleTexture.format);
									itemPanel.itemImage.texture = camera.targetTexture;
									if (!camera.gameObject.activeSelf)
									{
										camera.gameObject.SetActive(true);
									}
								}
							}

							// Each tap on this panel reaches BuySkin with the panel itself.
							itemPanel.tapToButton += BuySkin;
						}
					}
				}

				if (rootWindowTransform)
				{
					GridLayoutGroup layoutGroup = rootWindowTransform.GetComponent<GridLayoutGroup>();
					RectTransform rectTransform = rootWindowTransform.GetComponent<RectTransform>();
					if (rectTransform)
					{
						// Content width is one cell plus spacing per item, or 400 per item without
						// a grid; e.g. a 300 cell, 20 spacing and 5 items give 1600.
						rectTransform.sizeDelta =
							new Vector2((!layoutGroup ? 400f : layoutGroup.cellSize.x + layoutGroup.spacing.x) * shopItemsDictionary.Count,
								rectTransform.sizeDelta.y);
						// The x offset is half the width, 800 in the example above.
						rectTransform.anchoredPosition = new Vector2(rectTransform.sizeDelta.x * 0.5f, 0f);
					}
				}
			}
		}
	}

	public override void OpenShop()
	{
		base.OpenShop();
        
		// Base shows the panel, then each item is set active again.
		foreach (var item in shopItemsDictionary.Values)
		{
			item.gameObject.SetActive(true);
		}
	}

	public void BuySkin(SkinItemPanel itemPanel)
	{
		if (itemPanel == null)
		{
			return;
		}
		
		string skinName = itemPanel.itemName;
		// Both paths need a MoneyController, even when equipping a skin already owned; names not
		// found in the sheet are ignored.
		if (MoneyController.Instance != null && ballsDictionary.ContainsKey(skinName))
		{
			if (ballsDictionary[skinName].isBought)
			{
				// When nothing is equipped, currentSkinName is empty and this unmark step is
				// skipped.
				if (ballsDictionary.ContainsKey(currentSkinName))
				{
					shopItemsDictionary[ballsDictionary[currentSkinName].name].SetChanged(false);
				}
				
				SetNewSkin(skinName);
				itemPanel.SetChanged(true);
			}
			else if(MoneyController.Instance.BuyItem(ballsDictionary[skinName].price))
			{
				// Reached only when BuyItem returns true for the price; this flag lives in memory,
				// and the save row gets its new state when SetNewSkin writes 2.
				ballsDictionary[skinName].isBought = true;

				if (ballsDictionary.ContainsKey(currentSkinName))
				{
					shopItemsDictionary[ballsDictionary[currentSkinName].name].SetChanged(false);
				}
				
				SetNewSkin(skinName);
				itemPanel.SetChanged(true);
				
				// The analytics event and the ad follow only a paid purchase, not a plain equip.
				if (AnalyticsManager.Instance != null)
				{
					AnalyticsManager.Instance.pSetEventKeyVal("Buy Item", skinName);
				}
                
				if (AdsManager.Instance)
				{
					AdsManager.Instance.Show("upgrade");
				}
			}
		}
	}
    
	private void SetNewSkin(string newSkinName)
	{
		if (ballsDictionary.ContainsKey(newSkinName))
		{
			if (SaveManager.Instance != null)
			{
				// index counts keys in insertion order, which is the sheet order Init used for
				// save rows, so balls[index] is the row for item.
				int index = 0;
				foreach (var item in ballsDictionary.Keys)
				{
					// The old skin drops to owned (1) and the new one becomes equipped (2);
					// re-equipping the current skin skips this branch and writes 2 again.
					if (item.Equals(currentSkinName) && !item.Equals(newSkinName))
					{
						SaveManager.Instance.saveCell.balls[index].state = 1;
					}
					else if (item.Equals(newSkinName))
					{
						SaveManager.Instance.saveCell.balls[index].state = RacketData.State.Used;
					}
                    
					index++;
				}
                
				// Writes the changed states to storage once, after the whole loop.
				SaveManager.Instance.SaveData();
			}

			// Updated only after the loop, which needs the old name to find the row to reset.
			currentSkinName = newSkinName;
            
			if(ChangeItemNameAction != null)
				ChangeItemNameAction(currentSkinName);
		}
	}
}

/// <summary>
/// One sheet row; Init overwrites isBought from the price and the save state.
/// </summary>
[System.Serializable]
public class BallCloudData
{
	public string name;
	public int price;
    public bool isBought;
}

/// <summary>
/// Pairs a name with a GameObject; in balls it holds the asset, and in modelsDictionary it holds
/// the spawned instance.
/// </summary>
[System.Serializable]
public struct BallPrefab
{
	public string name;
	public GameObject prefab;
    
	public BallPrefab(string n, GameObject p)
	{
		name = n;
		prefab = p;
	}
}
