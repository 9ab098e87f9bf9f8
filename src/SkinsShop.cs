/*
 * Builds a skin shop from a cloud sheet and the save: Init spawns a preview model per configured
 * skin, merges sheet rows with saved states and adds one panel per row, rendering each model's
 * camera into that panel. Panel taps reach BuySkin, which selects an owned skin or charges for a
 * new one, and SetNewSkin rewrites the saved states, keeping one selected skin per gender.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SkinsShop : Shop {
	public SkinsPrefabs[] Skins;

	[Header("Prefabs:")]
	public SkinItemPanel ShopItemPrefab;

	public RenderTexture ExampleTexture;

	[Header("Root for content:")]
	public Transform rootWindowTransform;

	/// <summary>
	/// Selected skin per gender, gender 0 being man; empty until one is found.
	/// </summary>
	private string manSkinName = string.Empty;
	private string womanSkinName = string.Empty;

	/* Словарь объектов относящиеся к идентификатору шарика */
	public Dictionary<string, SkinCloudData> skinsDictionary = new Dictionary<string, SkinCloudData>();
	/* Словарь объектов UI элементов магазина к имени шарика */
	public Dictionary<string, SkinItemPanel> shopItemsDictionary = new Dictionary<string, SkinItemPanel>();
	/* Словарь префабов Моделей шаров к имени шарика*/
	private Dictionary<string, SkinsPrefabs> modelsDictionary = new Dictionary<string, SkinsPrefabs>();

	public override void Init() {
		if(Skins.Length > 0) {
			int i = 0;
			foreach(SkinsPrefabs skin in Skins) {
				// Normalizes the key, e.g. "Red-Ball 2" becomes "RED_BALL_2"; the preview step
				// rebuilds it from each sheet name, and a duplicate throws in Add.
				string name = skin.name.Replace(" ","_").Replace("-","_").Trim().ToUpper();
				// Models sit 10 units apart from x = 100, so i = 2 lands at x = 120.
				GameObject model = Instantiate(skin.prefab,new Vector3(100 + i * 10,0.0f,0.0f),Quaternion.identity);
				modelsDictionary.Add(name,new SkinsPrefabs(skin.name,model));
				i++;
			}
		}

		sheetName = (!SheetsManager.Instance) ? "skins" : SheetsManager.Instance.sheetsList.SkinsSheet;
		SkinCloudData[] dataArr = CloudSheetsManager.ReadSheet<SkinCloudData>(RandomIDsChunk.CloudBalanceId,sheetName);
		if(dataArr != null && dataArr.Length > 0) {
			int i = 0;
			foreach(SkinCloudData data in dataArr) {
				bool changedState = false;
				string name = data.name;
				skinsDictionary.Add(name,data);
				// Save cells are read by sheet row index, so save order must match sheet order. A
				// sheet row past the end of the save gets a new, not owned cell. A price of 0 always
				// counts as owned; state 1 is owned, 2 is selected.
				if(i >= SaveManager.Instance.saveCell.skins.Length) {
					System.Array.Resize(ref SaveManager.Instance.saveCell.skins,i + 1);
					SaveManager.Instance.saveCell.skins[i] = new SkinData { name = data.name,price = data.price,gender = data.gender };
				}
				data.isBought = (data.price == 0 || SaveManager.Instance.saveCell.skins[i].state >= 1);
				// A selected row becomes its gender's remembered skin, by the saved gender; if
				// several are selected, the last row wins.
				if(SaveManager.Instance.saveCell.skins[i].state == RacketData.State.Used) {
					changedState = true;
					if(SaveManager.Instance.saveCell.skins[i].gender == 0) {
						manSkinName = data.name;
					}else {
						womanSkinName = data.name;
					}
				}

				if(rootWindowTransform && ShopItemPrefab) {
					SkinItemPanel panelItem = Instantiate(ShopItemPrefab,rootWindowTransform);
					if(panelItem != null) {
						panelItem.gameObject.SetActive(true);
						panelItem.SetShopItem(shopType,data.price,data.name,name,data.isBought,false); // используем имя из настроек
						if(data.isBought) {
							panelItem.SetChanged(changedState);
						}
						shopItemsDictionary.Add(data.name,panelItem); // используем имя из настроек
					}
				}

				i++;
			}

			if(shopItemsDictionary.Count > 0) {
				foreach(SkinCloudData shopItem in skinsDictionary.Values) {
					if(shopItem != null) {
						SkinItemPanel panel = shopItemsDictionary[shopItem.name];
						if(panel != null) {
							// Without an image slot, template texture or models the panel gets no
							// preview but still gets the tap handler.
							if(panel.itemImage && ExampleTexture && modelsDictionary.Count > 0) {
								string exampleTextureName = shopItem.name.Replace(" ","_").Replace("-","_").Trim().ToUpper();
								// Every sheet name must normalize to a spawned model's key or this
								// lookup throws; inactive cameras are found too.
								Camera cam = modelsDictionary[exampleTextureName].prefab.GetComponentInChildren<Camera>(true);
								if(cam) {
									cam.targetTexture = new RenderTexture(ExampleTexture.width,ExampleTexture.height,ExampleTexture.depth,ExampleTexture.format);
									panel.itemImage.texture = cam.targetTexture;
									if(!cam.gameObject.activeSelf) {
										cam.gameObject.SetActive(true);
									}
								}
							}
							panel.tapToButton += BuySkin;
						}
					}
				}

				if(rootWindowTransform) {
					GridLayoutGroup gridLayout = rootWindowTransform.GetComponent<GridLayoutGroup>();
					RectTransform rectTransform = rootWindowTransform.GetComponent<RectTransform>();
					if(rectTransform) {
						// Width is cell plus spacing per panel, or 400 without a grid: 5 panels of
						// 200 + 20 give 1100, anchored at x = 550.
						rectTransform.sizeDelta = new Vector2(((gridLayout == null) ? 400 : gridLayout.cellSize.x + gridLayout.spacing.x) * shopItemsDictionary.Count,rectTransform.sizeDelta.y);
						rectTransform.anchoredPosition = new Vector2(rectTransform.sizeDelta.x * 0.5f,0);
					}
				}
			}
		}
	}

	public override void OpenShop() {
		base.OpenShop();
		foreach(SkinItemPanel i in shopItemsDictionary.Values) {
			i.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// An owned skin is selected at once; an unowned one changes only if BuyItem accepts its price.
	/// </summary>
	public void BuySkin(SkinItemPanel itemPanel) {
		if(itemPanel == null) {
			return;
		}
		string name = itemPanel.itemName;
		if(MoneyController.Instance != null && skinsDictionary.ContainsKey(name)) {
			int gender = skinsDictionary[name].gender;
			if(skinsDictionary[name].isBought) { // если купили
				string oldSkinName = (gender == 0) ? manSkinName : womanSkinName;
				// A gender with no selected skin yet has an empty name and no panel to unmark.
				if(skinsDictionary.ContainsKey(oldSkinName)) {
					shopItemsDictionary[skinsDictionary[oldSkinName].name].SetChanged(false);
				}
				SetNewSkin(name);
				// Marking after the unmark keeps a re-tapped selected skin marked, since its own
				// panel was just cleared.
				itemPanel.SetChanged(true);
			}else {
				int price = skinsDictionary[name].price;
				if(MoneyController.Instance.BuyItem(price)) {
					string oldSkinName = (skinsDictionary[name].gender == 0) ? manSkinName : womanSkinName;
					skinsDictionary[name].isBought = true;
					if(skinsDictionary.ContainsKey(oldSkinName)) {
						shopItemsDictionary[skinsDictionary[oldSkinName].name].SetChanged(false);
					}
					SetNewSkin(name);
					itemPanel.SetChanged(true);
					if(FirebaseManager.Instance != null) {
						FirebaseManager.Instance.pSetEventKeyVal("Buy Item",name);
					}

					if(AdsManager.Instance) {
						AdsManager.Instance.Show("buyitem");
					}
				}
			}
		}
	}

	/// <summary>
	/// Unknown names and skins already selected for either gender return early, so nothing is
	/// saved.
	/// </summary>
	private void SetNewSkin(string newSkinName) {
		if(!skinsDictionary.ContainsKey(newSkinName) || newSkinName.Equals(manSkinName) || newSkinName.Equals(womanSkinName)) {
			return;
		}

		int gender = 0;
		if(SaveManager.Instance != null) {
			// id counts every key, not only this gender's, matching how Init indexed the saved
			// cells by row.
			int id = 0;
			gender = skinsDictionary[newSkinName].gender;
			string oldSkinName = (gender == 0) ? manSkinName : womanSkinName;
			// Only this gender's rows change: the old choice falls back to owned, the new one
			// becomes selected.
			foreach(string key in skinsDictionary.Keys) {
				if(skinsDictionary[key].gender == gender) {
					if(key.Equals(oldSkinName)) {
						SaveManager.Instance.saveCell.skins[id].state = 1; // установили мяч как купленный
					}else if(key.Equals(newSkinName)) {
						SaveManager.Instance.saveCell.skins[id].state = RacketData.State.Used; // установили мяч как выбранный
					}
				}
				id++;
			}
			SaveManager.Instance.SaveData();
		}

		// Without a SaveManager gender stays 0, so the name is kept as the man skin.
		if(gender == 0) {
			manSkinName = newSkinName;
		}else {
			womanSkinName = newSkinName;
		}
		// Listeners get the name after the cached choice is updated.
		ChangeItemNameAction?.Invoke(newSkinName);
	}
}
