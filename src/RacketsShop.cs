/*
 * Runs the racket skin shop over the rackets sheet and the rackets save array. Init spawns preview
 * models from Rackets, reads the sheet, and pairs sheet row i with save row i. It builds one panel
 * per row with its own preview texture, hooks taps to BuySkin, and widens the content to fit.
 * BuySkin equips an owned racket or charges for a new one, and SetNewSkin writes the states,
 * saves, and raises ChangeItemNameAction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RacketsShop : Shop
{
	[Header("Base skins:")]
	public RacketPrefab[] Rackets;

	[Header("Prefabs:")]
	public SkinItemPanel ShopItemPrefab;
	public RenderTexture ExampleTexture;
	
    
	[Header("Root for content:")]
	public Transform rootWindowTransform;
    
	/// <summary>
	/// Rows keyed by sheet name in sheet order; SetNewSkin counts through that order to reach the
	/// matching save row. Duplicate names make Add throw.
	/// </summary>
	public Dictionary<string, RacketCloudData> racketsDictionary = new Dictionary<string, RacketCloudData>();
	public Dictionary<string, SkinItemPanel> shopItemsDictionary = new Dictionary<string, SkinItemPanel>();
    
	/// <summary>
	/// Spawned racket models by normalized key; each one supplies a preview camera.
	/// </summary>
	private Dictionary<string, RacketPrefab> modelsDictionary = new Dictionary<string, RacketPrefab>();
	/// <summary>
	/// Equipped racket name; BuySkin and SetNewSkin look it up to undo the previous choice.
	/// </summary>
	private string currentSkinName = string.Empty;

	public override void Init()
	{
		if (Rackets.Length > 0)
		{
			int index = 0;
			foreach (var skin in Rackets)
			{
				// Key example: "Wood racket" becomes "WOOD_RACKET".
				string key = skin.name.Replace(" ", "_").Replace("-", "_").Trim().ToUpper();
				// Racket models sit 10 units apart along x at z 200, away from the ball models at
				// z 400; index 0 lands at (100, 0, 200).
				GameObject model = Instantiate(skin.prefab, new Vector3(100f + (index * 10f), 0f, 200f),
					Quaternion.identity);
				modelsDictionary.Add(key, new RacketPrefab(skin.name, model));

				index++;
			}
		}
		
		// Falls back to "rackets" when there is no SheetsManager.
		sheetName = SheetsManager.Instance ? SheetsManager.Instance.sheetsList.RacketsSheet : "rackets";
        
		var skinsArray = CloudSheetsManager.ReadSheet<RacketCloudData>(RandomIDsChunk.CloudBalanceId, sheetName);
        
		if (skinsArray != null && skinsArray.Length > 0)
		{
			int index = 0;
			foreach (var skin in skinsArray)
			{
				bool change = false;
				string skinName = skin.name;
				
				racketsDictionary.Add(skinName, skin);

				// Save rows are matched by sheet position. State 0 is not owned, 1 owned, 2
				// equipped. A price of 0 counts as owned. A sheet row past the end of the save gets
				// a new row of state 0.
				if (index >= SaveManager.Instance.saveCell.rackets.Length)
				{
					Array.Resize(ref SaveManager.Instance.saveCell.rackets, index + 1);
					SaveManager.Instance.saveCell.rackets[index] = new RacketData { name = skin.name, price = skin.price };
				}
				skin.isBought = skin.price == 0 || SaveManager.Instance.saveCell.rackets[index].state >= 1;

				// With no state 2 row, currentSkinName stays empty until the first equip tap.
				if (SaveManager.Instance.saveCell.rackets[index].state == RacketData.State.Used)
				{
					currentSkinName = skin.name;
					change = true;
				}
				
				// Panels need both a root and a prefab; without them the count check below stops
				// the preview and layout steps.
				if(rootWindowTransform && ShopItemPrefab)
				{
					SkinItemPanel itemPanel = Instantiate(ShopItemPrefab, rootWindowTransform);
					if (itemPanel != null)
					{
						itemPanel.gameObject.SetActive(true);
						itemPanel.SetShopItem(shopType, skin.price, skin.name, skinName, skin.isBought, false);

						// Unowned panels keep their default look; an owned one is marked only if
						// its row is equipped.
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
				foreach (var skin in racketsDictionary.Values)
				{
					if (skin != null)
					{
						SkinItemPanel itemPanel = shopItemsDictionary[skin.name];
						if (itemPanel != null)
						{
							if (itemPanel.itemImage && ExampleTexture && modelsDictionary.Count > 0)
							{
								string key = skin.name.Replace(" ", "_").Replace("-", "_").Trim().ToUpper();
								// Throws when a sheet name has no model with the same key while
								// other models exist.
								Camera camera = modelsDictionary[key].prefab.GetComponentInChildren<Camera>(true);
								if (camera)
								{
									// A fresh texture per panel lets all the previews show at
									// once.
									camera.targetTexture = new RenderTexture(ExampleTexture.width,ExampleTexture.height,ExampleTexture.depth,ExampleTexture.format);
									itemPanel.itemImage.texture = camera.targetTexture;
									if (!camera.gameObject.activeSelf)
									{
										camera.gameObject.SetActive(true);
									}
								}
							}

							// Taps pass the panel to BuySkin.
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
						// Width example: without a grid, 3 items make 1200; with a 250 cell and 10
						// spacing, 3 items make 780, and the x position below is then 390.
						rectTransform.sizeDelta =
							new Vector2((!layoutGroup ? 400f : layoutGroup.cellSize.x + layoutGroup.spacing.x) * shopItemsDictionary.Count,
								rectTransform.sizeDelta.y);
						rectTransform.anchoredPosition = new Vector2(rectTransform.sizeDelta.x * 0.5f, 0f);
					}
				}
			}
		}
	}

	public override void OpenShop()
	{
		base.OpenShop();
        
		// Reactivates the items after base shows the panel.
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
		// A tap needs a MoneyController and a name the dictionary knows; otherwise nothing
		// happens.
		if (MoneyController.Instance != null && racketsDictionary.ContainsKey(skinName))
		{
			if (racketsDictionary[skinName].isBought)
			{
				// Clears the mark on the previously equipped panel, if there is one.
				if (racketsDictionary.ContainsKey(currentSkinName))
				{
					shopItemsDictionary[racketsDictionary[currentSkinName].name].SetChanged(false);
				}
				
				SetNewSkin(skinName);
				itemPanel.SetChanged(true);
			}
			else if(MoneyController.Instance.BuyItem(racketsDictionary[skinName].price))
			{
				// Reached only after BuyItem accepts the price; it is kept in the save through the
				// state 2 that SetNewSkin writes.
				racketsDictionary[skinName].isBought = true;

				if (racketsDictionary.ContainsKey(currentSkinName))
				{
					shopItemsDictionary[racketsDictionary[currentSkinName].name].SetChanged(false);
				}
				
				SetNewSkin(skinName);
				itemPanel.SetChanged(true);
				
				// Analytics and the ad run only after a paid purchase.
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
		if (racketsDictionary.ContainsKey(newSkinName))
		{
			if (SaveManager.Instance != null)
			{
				// Counting keys in insertion order keeps index equal to each racket's save row.
				int index = 0;
				foreach (var item in racketsDictionary.Keys)
				{
					// The old racket goes back to 1 and the new one to 2; no other row changes.
					if (item.Equals(currentSkinName) && !item.Equals(newSkinName))
					{
						SaveManager.Instance.saveCell.rackets[index].state = 1;
					}
					else if (item.Equals(newSkinName))
					{
						SaveManager.Instance.saveCell.rackets[index].state = RacketData.State.Used;
					}
                    
					index++;
				}
				// One save after all the states are set.
				SaveManager.Instance.SaveData();
			}

			// Set after the loop because the loop compares against the old name.
			currentSkinName = newSkinName;
            
			if(ChangeItemNameAction != null)
				ChangeItemNameAction(currentSkinName);
		}
	}
}

/// <summary>
/// Sheet row for a racket; Init recomputes isBought.
/// </summary>
[System.Serializable]
public class RacketCloudData
{
	public string name;
	public int price;
    public bool isBought;
}
