/*
 * Drives the menu and game UI as a state machine: SetMenuState shows only the panel whose state
 * matches, applies its time scale and notifies listeners. The public handlers connect buttons to
 * shop, pause, quest, ads and analytics calls and to scene loads. Awake picks the starting state
 * from the scene name and subscribes to the shop controller. Start hooks up the money labels and
 * reads the reopen-shop flag, and coroutines delay scene changes so a loading panel can show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Menu manager instance.
/// Manager for menu on scene
/// </summary>
public class MenuManager : MonoBehaviour 
{
	private static MenuManager instance;
	/// <summary>
	/// Returns the instance set in Awake and otherwise falls back to a scene search, so it is still
	/// null when no MenuManager exists.
	/// </summary>
	public static MenuManager Instance
	{
		get
		{
			if (instance == null)
				instance = FindObjectOfType<MenuManager>();
			return instance;
		}
	}

	[HideInInspector] public MenuState state;
	/// <summary>
	/// Holds the state from before the last SetMenuState call, and CloseQuests returns to it.
	/// </summary>
	[HideInInspector] public MenuState prevState;
	public List<Panel> panels;
	protected Panel currentPanel;
    public Text[] moneyText;
    public GameObject loadingPanel;
	public Action openShopAction;
	public Action continueGameAction;
	public Action openMissionsAction;
	public Action<bool> pauseAction;
	public Action<MenuState> setStateAction;
	public ShopController shopController;
    private string sceneName = string.Empty;
    /// <summary>
    /// Both waits run in scaled time, so they stall while Time.timeScale is 0.
    /// </summary>
    private YieldInstruction yi = new WaitForSeconds(.5f);
    private YieldInstruction yiLoading = new WaitForSeconds(5.0f);

    private void Awake()
	{
		instance = this;

        // The name is lowered before comparing, so the check ignores case, and any scene not named
        // game starts on the first screen.
        sceneName = SceneManager.GetActiveScene().name.ToLower();
        if (sceneName.Equals("game"))
        {
            SetMenuState(MenuState.Game);
        }
        else
        {
            SetMenuState(MenuState.FirstScreen);
        }

        // Clearing the delegate first leaves only this instance's handler, so a reloaded scene
        // does not stack handlers from earlier instances.
        DebugCommands.OnClearPrefs = null;
        DebugCommands.OnClearPrefs += CleanAndRestart;

        if (loadingPanel)
        {
            loadingPanel.SetActive(false);
        }

        // Shop callbacks are routed back here: going to the menu, playing, stepping back and
        // continuing the game each map to a menu method.
        if (shopController)
		{
			openShopAction += shopController.OpenShop;
			shopController.openMenuAction += OpenMenu;
			shopController.playAction += NextPanel;
			shopController.prevPanelAction += OpenFirstStartScreen;
			shopController.continueGameAction += CloseShopFromGame;
		}
	}

	public void TapEnableCheats(bool left)
	{

	}

	public void _FlurryEvent(string eventName)
    {
        AnalyticsManager.Instance.pSetEventStr(eventName);
    }

    public void SendMoreGames()
    {
        if (AnalyticsManager.Instance)
        {
            // The event name ends in PW while paused or on the win/lose screen, and in MM
            // otherwise.
            AnalyticsManager.Instance.pSetEventStr("Tap More Games " + ((state != MenuState.Pause && state != MenuState.WinLose) ? "MM" : "PW"));
        }
    }
    public void SendRateGame()
    {
        if (AnalyticsManager.Instance)
        {
            AnalyticsManager.Instance.pSetEventStr("Tap Rate Game " + ((state != MenuState.Pause && state != MenuState.WinLose) ? "MM" : "PW"));
        }

            
    }

    private void Start()
	{
		// Time.timeScale persists across scene loads, so a value set by an earlier panel would
		// otherwise carry over.
		Time.timeScale = 1;

        if (moneyText.Length > 0)
        {
            if (MoneyController.Instance)
            {
                SetMoneyEvents();
            }
            else
            {
                // MoneyController may appear later, so the coroutine polls every half second until
                // it exists.
                StartCoroutine(SignCoroutine());
            }
        }

        // GoToMenuFromGame sets this flag to 1, so returning from a game to this scene opens the
        // shop once.
        if (PlayerPrefs.HasKey("openShop") && PlayerPrefs.GetInt("openShop") == 1)
		{
			PlayerPrefs.SetInt("openShop", 0);
			OpenShop();
		}
		else
		{
			PlayerPrefs.SetInt("openShop", 0);
		}
	}

    private IEnumerator SignCoroutine()
    {
        while(MoneyController.Instance == null)
        {
            yield return yi;
        }
        SetMoneyEvents();
    }

    private IEnumerator LoadingCoroutine()
    {
        // Disables the main camera's audio listener for as long as the five-second loading overlay
        // is shown.
        Camera.main.GetComponent<AudioListener>().enabled = false;
        if (loadingPanel)
        {
            loadingPanel.SetActive(true);
        }
        yield return yiLoading;
        if (loadingPanel)
        {
            loadingPanel.SetActive(false);
        }
        Camera.main.GetComponent<AudioListener>().enabled = true;
    }

    private void SetMoneyEvents()
    {
        MoneyController.Instance.addMoneyEvent += SetMoneyText;
        // Adding zero raises addMoneyEvent, which fills the labels with the current balance right
        // away.
        MoneyController.Instance.AddMoney(0);
    }

    private void SetMoneyText(int money)
    {
        for (int i = 0; i < moneyText.Length; i++)
        {
            if (moneyText[i])
            {
                moneyText[i].text = money.ToString();
            }
        }
    }

    private void OnDestroy()
    {

    }

    public void OpenShopFromGame()
    {
        // Unlike OpenShop, this path also pauses interval ads and clears the game-scene flag, and
        // CloseShopFromGame reverses both.
        SetMenuState(MenuState.Shop);

        if (AdsManager.Instance)
        {
            AdsManager.Instance.PauseIntervalAd();
            AdsManager.Instance.SetGameSceneFlag(false);
        }

        if (openShopAction != null)
		{
			openShopAction();
		}

        if (AnalyticsManager.Instance)
        {
            AnalyticsManager.Instance.pSetEventStr("Shop");
        }
    }

    public void OpenShop()
    {
        SetMenuState(MenuState.Shop);

        if (openShopAction != null)
        {
            openShopAction();
        }

        if (AnalyticsManager.Instance)
        {
            AnalyticsManager.Instance.pSetEventStr("Tap Play Game MM");
            AnalyticsManager.Instance.pSetEventStr("Shop");
        }
    }

    public void CloseShop()
	{
		SetMenuState(MenuState.FirstScreen);
		SaveShopData();
	}

	 public void CloseShopFromGame()
	{
		SetMenuState(MenuState.Game);

        if (AdsManager.Instance)
        {
            AdsManager.Instance.StartIntervalAd();
            AdsManager.Instance.SetGameSceneFlag(true);
        }

        SaveShopData();
	}

    /// <summary>
    /// Shared by both shop-closing paths and by StartGame: it saves through SaveManager when one
    /// exists and logs the close event.
    /// </summary>
    private void SaveShopData()
    {
        if (SaveManager.Instance)
        {
            SaveManager.Instance.SaveData();
        }

        if (AnalyticsManager.Instance)
        {
            AnalyticsManager.Instance.pSetEventStr("Close Shop");
        }
    }

    public void OpenFirstStartScreen()
	{
		SetMenuState(MenuState.FirstScreen);
    }

    public void StartGame()
	{
		SaveShopData();
		// The Loading state is set before the asynchronous load starts, so its panel is visible
		// while the load runs.
		SetMenuState(MenuState.Loading);
		SceneManager.LoadSceneAsync("game");
    }

    public void BuyRessurrrection(int price)
    {
                
    }

    public void ContinueGame()
	{
        // The five-second wait runs in scaled time, so its length depends on the time scale that
        // the Game panel sets just below.
        StartCoroutine(LoadingCoroutine());
        SetMenuState(MenuState.Game);

        if (AnalyticsManager.Instance)
        {
            AnalyticsManager.Instance.pSetEventStr("Reward RESSURRECTION Earned");
        }

        if (continueGameAction != null)
		{
			continueGameAction();
		}
    }

    public void ClearData()
	{
		if (MoneyController.Instance)
		{
			MoneyController.Instance.ClearMoney();
		}

		if (SaveManager.Instance)
		{
			SaveManager.Instance.SaveData();
		}
    }

    public void DeleteAllAndContinue()
	{
        // Clears no data here; it shows the loading panel and reloads the current scene after
        // three real-time seconds.
        if (loadingPanel)
        {
            loadingPanel.SetActive(true);
        }
        StartCoroutine(RestartCurrentScene());
    }

    IEnumerator RestartCurrentScene()
    {
        // The real-time wait keeps the delay working even when a panel has set the time scale to
        // 0.
        yield return new WaitForSecondsRealtime(3.0f);
        SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex);
    }

    private void CleanAndRestart()
    {
        if (SaveManager.Instance)
        {
            SaveManager.Instance.ClearData();
        }
        // Loads build index 0, the first scene in the build list, once saved data is wiped.
        SceneManager.LoadSceneAsync(0);
    }

	public void PauseButton(bool isPause)
	{
		// Pausing also calls the ads manager's Show with "pause", while resuming only logs an
		// event.
		if (isPause)
		{
			SetMenuState(MenuState.Pause);
            if (AdsManager.Instance)
            {
                AdsManager.Instance.Show("pause");
            }
        }
		else
		{
			SetMenuState(MenuState.Game);

            if (AnalyticsManager.Instance)
            {
                AnalyticsManager.Instance.pSetEventStr("Tap Resume PW");
            }

        }

        // pauseAction receives the flag after the state change, so its listeners see the Pause or
        // Game panel already applied.
        if (pauseAction != null)
		{
			pauseAction(isPause);
		}
	}

	public void OpenQuests()
	{
		SetMenuState(MenuState.Quest);
	}

	public void CloseQuests()
	{
		// Only one step of history is kept, so any state change made after OpenQuests changes
		// where this returns.
		SetMenuState(prevState);
	}

	public void OpenMenu()
	{
        if (AnalyticsManager.Instance)
        {
            AnalyticsManager.Instance.pSetEventStr("Tap Main Menu PW");
        }

        // In the game scene, leaving goes through the loading panel and a delayed scene load, and
        // elsewhere it only switches panels.
        if (sceneName.Equals("game"))
        {
            if (loadingPanel)
            {
                loadingPanel.SetActive(true);
            }
            SetMenuState(MenuState.Loading);
            StartCoroutine(GoToMenuFromGame());
        }
        else
        {
            SetMenuState(MenuState.FirstScreen);
        }

    }

    public void OpenMenuAfterLose()
    {
        if (AnalyticsManager.Instance)
        {
            AnalyticsManager.Instance.pSetEventStr("Tap Main Menu LW");
        }

        // Outside the game scene this method only logs the event.
        if (sceneName.Equals("game"))
        {
           
             SetMenuState(MenuState.Loading);
            StartCoroutine(GoToMenuFromGame());
        }
    }

    IEnumerator GoToMenuFromGame()
    {
        PlayerPrefs.SetInt("openShop", 1);
        // The real-time wait lets the load happen even while the game is paused.
        yield return new WaitForSecondsRealtime(2.0f);
        SceneManager.LoadSceneAsync("menu");
    }

    public void RestartGame()
    {
        if (AnalyticsManager.Instance)
        {
            AnalyticsManager.Instance.pSetEventStr("Tap Restart PW");
        }
        SceneManager.LoadSceneAsync("game");
    }

    /// <summary>
    /// Moves to the panel after the one that matches the current state, in list order; with panels
    /// ordered A, B, C and state B it selects C, while on C or with no match nothing changes.
    /// </summary>
    public void NextPanel()
	{
		int k = panels.Count;
		for (int i = 0; i < k; i++)
		{
			Panel panel = panels[i];
			if (panel.state == state)
			{
				if (i < k - 1)
				{
					Panel nextPanel = panels[++i];
					SetMenuState(nextPanel.state);
				}

				break;
			}
		}
	}

	/// <summary>
	/// Mirrors NextPanel: on B it selects A, and on the first panel or with no match it does
	/// nothing.
	/// </summary>
	public void PrevPanel()
	{
		int k = panels.Count;
		for (int i = 0; i < k; i++)
		{
			Panel panel = panels[i];
			if (panel.state == state)
			{
				if (i > 0)
				{
					Panel nextPanel = panels[--i];
					SetMenuState(nextPanel.state);
				}

				break;
			}
		}
	}

	/// <summary>
	/// Every non-matching panel is hidden before the matching one is shown, so a GameObject listed
	/// in both ends up active.
	/// </summary>
	public void SetMenuState (MenuState newState)
	{
		prevState = state;
		state = newState;

		int k = panels.Count;

        for (int i = 0; i < k; i++)
		{
			Panel panel = panels[i];
			var isActive = panel.state == state;

			// If several panels share the state, the last one becomes currentPanel, and only its
			// objects are switched on.
			if (isActive)
			{
				currentPanel = panel;
			}
			else
			{
				foreach (var gameObject in panel.gameObjects)
				{
					if (gameObject != null) 
						gameObject.SetActive(false);
				}
			}
		}

		// currentPanel is not reset when no panel matches, so the previously current panel is
		// shown again and its time scale reapplied.
		if (currentPanel != null)
		{
			foreach (var gameObject in currentPanel.gameObjects)
			{
				if (gameObject != null)
					gameObject.SetActive(true);
			}

			// A timeScale of 0 stops scaled time until another panel becomes current.
			Time.timeScale = currentPanel.timeScale;
		}

		if (setStateAction != null)
		{
			setStateAction(state);
		}
	}
}

[Serializable]
public class Panel
{
    [HideInInspector]
    public string name;
    public MenuState state;
	public GameObject[] gameObjects;
	[Range(0, 1)] public float timeScale = 1;
}
