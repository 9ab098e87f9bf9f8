/*
 * Drives the in-game UI through a singleton set in Awake, which other scripts use to update score
 * texts, toggle input buttons and panels, and show a timed event message. Start subscribes to the
 * money controller so that money changes redraw the money text. Most setters skip any reference
 * left unassigned in the inspector.
 */
using System.Collections;
using UnityEngine;

using UnityEngine.UI;

public class GameInterface : MonoBehaviour
{
    #region Variables
    public Text MoneyText;
    public Text PlayerPointsText;
    public Text EnemyPointsText;
    public Text EventText;
    
    [Header("Panels:")]
    public GameObject PlayerPointsPanel;
    public GameObject EnemyPointsPanel;
    public GameObject MoneyPanel;

    [Header("Input buttons:")]
    public Button LeftButton;
    public Button RightButton;
    public Button UpPunchButton;
    public Button DownPunchButton;
    
    [Header("Sensivity:")]
    public Slider SensitivitySlider;
    public Button SensitivityButton;

    /// <summary>
    /// Handle of the last started message timer, kept so that a new message can stop it.
    /// </summary>
    [HideInInspector]
    private Coroutine eventTextCoroutine;
    #endregion
    
    #region Properties
    public static GameInterface Instance { get; private set; }
    #endregion

    #region Game panel
    [Header("Game panel:")]
    public GameObject GamePanel;
    public WinLosePanel LosePanel;
    #endregion

    #region MonoBehaviour events
    private void Awake()
    {
        // The last GameInterface to wake is the one kept, and Instance stays null until some Awake
        // runs.
        GameInterface.Instance = this;
    }

    private void Start()
    {        
        // Subscribes only when both exist, because SetMoney writes MoneyText without checking it;
        // Unity's object test counts destroyed objects as missing.
        if (MoneyController.Instance && MoneyText)
        {
            MoneyController.Instance.addMoneyEvent += SetMoney;
        }
    }
    #endregion

    #region Methods
    private void SetParamsForUI()
    {
        if (EventText)
        {
            EventText.text = string.Empty;
        }
    }

    public void SetEventText(string text, float time)
    {
        if (EventText)
        {
            Debug.Log("text = " + text);
            EventText.text = text;
            // Stopping the earlier countdown first keeps an older message's timer from blanking
            // this newer text early.
            if (eventTextCoroutine != null)
            {
                StopCoroutine(eventTextCoroutine);
                eventTextCoroutine = null;
            }
            eventTextCoroutine = StartCoroutine(ViewEventText(time));
        }
    }

    /// <summary>
    /// Waits the given seconds in scaled game time, then blanks the message; SetEventText cancels
    /// this wait when a new message arrives.
    /// </summary>
    private IEnumerator ViewEventText(float time)
    {
        yield return new WaitForSeconds(time);
        EventText.text = string.Empty;
    }

    public void SetGamePanel(bool isActive)
    {
        if(GamePanel)
        {
            GamePanel.SetActive(isActive);
        }
    }

    /// <summary>
    /// Handler for addMoneyEvent, writing the amount as plain integer text.
    /// </summary>
    private void SetMoney(int money)
    {
        MoneyText.text = money.ToString();
    }

    /// <summary>
    /// Shows or hides all four movement and punch buttons together.
    /// </summary>
    public void SetPlayerButtonsActive(bool isActive)
    {
        SetMoveButtons(isActive);
        SetPunchButtons(isActive);
    }
    public void SetMoveButtons(bool isActive)
    {
        if (LeftButton)
        {
            LeftButton.gameObject.SetActive(isActive);
        }
        if (RightButton)
        {
            RightButton.gameObject.SetActive(isActive);
        }
    }

    public void SetPunchButtons(bool isActive)
    {
        if (UpPunchButton)
        {
            UpPunchButton.gameObject.SetActive(isActive);
        }
        if (DownPunchButton)
        {
            DownPunchButton.gameObject.SetActive(isActive);
        }
    }

    public void SetPoints(int playerPoints, int enemyPoints)
    {
        if (PlayerPointsText)
        {
            PlayerPointsText.text = playerPoints.ToString();
        }
        if (EnemyPointsText)
        {
            EnemyPointsText.text = enemyPoints.ToString();
        }
    }

    /// <summary>
    /// Tutorial mode hides the score and money panels, and passing false shows them again.
    /// </summary>
    public void SetTutorial(bool isTutorial)
    {
        if(PlayerPointsPanel)
        {
            PlayerPointsPanel.SetActive(!isTutorial);
        }
        if (EnemyPointsPanel)
        {
            EnemyPointsPanel.SetActive(!isTutorial);
        }
        if (MoneyPanel)
        {
            MoneyPanel.SetActive(!isTutorial);
        }
    }
    #endregion
}
