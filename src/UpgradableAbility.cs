/*
 * Shows one upgradable ability as a level bar, a price and a buy button. SetAbility loads the
 * price table and the level, and TapToUpgrade raises UpgradeEvent. UpgradeAbility moves up one
 * level, and both SetAbility and UpgradeAbility refresh the display through SetBarAbility.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UpgradableAbility : MonoBehaviour
{
	public string abilityTypeName;
	public GameObject buyButton;
	public int[] levelsPrices;
	public Bar bar;
	public Text priceText;
	public Text nameText;
	[HideInInspector]
	public int index = 0;
	public Action<UpgradableAbility> UpgradeEvent;
 
	void OnValidate ()
	{
	}
 
	public void Awake()
	{
	}
 
	public void SetAbility(int[] prices, int level)
	{
		index = level;
		levelsPrices = prices;
		bar.total = levelsPrices.Length;
		bar.Initialize();
		// Fill is clamped to the level count, e.g. level 7 with 5 prices fills 5.
		bar.Fill = level <= bar.total ? level : bar.total;
		SetBarAbility();
	}
    
	public void TapToUpgrade()
	{
		if(UpgradeEvent != null)
			UpgradeEvent(this);
	}
    
	public void UpgradeAbility()
	{
		index++;
		SetBarAbility();
	}
    
	private void SetBarAbility()
	{
		// At index 2 of 5 the third price shows; at 5 the button and the price hide. SetAbility
		// must run first so that levelsPrices and bar are set.
		bool isMaxLevel = index >= bar.total;
		bar.Fill = !isMaxLevel ? index : bar.total;
		buyButton.SetActive(!isMaxLevel);

		if (isMaxLevel)
		{
			priceText.gameObject.SetActive(false);
		}
		else
		{
			priceText.gameObject.SetActive(true);
			priceText.text = levelsPrices[index].ToString();
		}
	}
}
