/*
 * Base shop component that shows and hides its panel, holds callbacks and a sheet name for
 * subclasses, and leaves Init for subclasses to fill. SetItem keeps the chosen item name and also
 * stores it in PlayerPrefs.
 */
using System;
using UnityEngine;

public class Shop : MonoBehaviour
{
	public GameObject shopPanel;
    public ShopType shopType;
    public ShopPanelMode panelMode;
    public Action<string> BoughtAction;
    public Action<int> ChangeItemAction;

    public Action<string> ChangeItemNameAction;
    public Action ShopInitAction;
    
    /// <summary>
    /// A subclass Init fills this before it reads its sheet.
    /// </summary>
    protected string sheetName = string.Empty;
    private string changedItem = string.Empty;

    private void Awake()
    {
    }

    public virtual void OpenShop()
    {
	    if (shopPanel)
		    shopPanel.SetActive(true);
    }
    
    public virtual void CloseShop()
    {
	    if (shopPanel)
		    shopPanel.SetActive(false);
    }
    
    public virtual void SetItem(string itemName)
    {
	    changedItem = itemName;
	    // The key is the ShopType name followed by "_changedItem", so each shop type keeps its own
	    // entry.
	    PlayerPrefs.SetString(shopType.ToString() + "_changedItem", changedItem);
    }

    public virtual void Init()
    {
    }
}

[Serializable]
public class CloudData
{
	public string name;
	public int price;
}
