/*
 * Holds the coin balance, loads it from SaveManager on Awake, and saves and broadcasts every
 * change through AddMoney, which BuyItem and ClearMoney both go through.
 */
using System;
using UnityEngine;

public class MoneyController : MonoBehaviour 
{
	public static MoneyController Instance { get; private set; }

	public Action<int> addMoneyEvent;
	public Action noMoneyEvent;

    private int money;
    public int Money
    {
        get
        {
            return money;
        }
    }

    [HideInInspector]
    public int PaidVersionStartMoney;

	private void Awake()
	{
		Instance = this;

        if (SaveManager.Instance)
        {
            money = SaveManager.Instance.saveCell.MONEY;
        }

        // Clearing the delegate first leaves only this instance subscribed to the debug add-money
        // command.
        DebugCommands.OnAddMoney = null;
        DebugCommands.OnAddMoney += AddMoney;
    }

    public void AddMoney(int add)
	{
        money += add;
        // The balance never drops below zero: a balance of 30 plus -50 gives 0.
        if (money < 0) money = 0;
        
        if (SaveManager.Instance)
		{
			SaveManager.Instance.saveCell.MONEY = money;
			SaveManager.Instance.SaveData();
		}

		if (addMoneyEvent != null)
		{
			addMoneyEvent(money);
		}
	}

	public bool BuyItem(int price)
	{
        // A price equal to the balance succeeds and leaves 0, while a larger price fires
        // noMoneyEvent and charges nothing.
        if (price > money)
		{
			if (noMoneyEvent != null)
			{
				noMoneyEvent();
			}
			return false;
		}
		else
		{
			AddMoney(-price);
			return true;
		}
	}

	public void ClearMoney()
	{
		AddMoney(-money);
	}
}
