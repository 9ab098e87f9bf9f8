/*
 * Shows a match result by choosing the win or lose header and money texts and hiding two buttons;
 * each unassigned reference is skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class WinLosePanel : MonoBehaviour
{
    [Header("Header:")]
    public Image HeaderImage;
    public Sprite winSprite;
    public Sprite loseSprite;
    public Text HeaderText;

    [Header("Elements:")]
    public Text MoneyText;
    public Text WonMoneyText;
    public Button ButtonAds;
    public Button ButtonAmazon;
    public Text AmazonPriceText;

    /// <summary>
    /// addMoney defaults to 0, which still displays as "+0".
    /// </summary>
    public void SetLosePanel(bool isWon, int money, int addMoney = 0)
    {
        // The sprite changes only when all three references are assigned; otherwise the current
        // sprite stays.
        if (HeaderImage && winSprite && loseSprite)
        {
            HeaderImage.sprite = isWon ? winSprite : loseSprite;
        }

        if (HeaderText)
        {
            HeaderText.text = isWon ? "WIN" : "LOSE";
        }

        if (MoneyText)
        {
            MoneyText.gameObject.SetActive(true);
            // Concatenating with an empty string converts the integer, so 250 shows as "250".
            MoneyText.text = "" + money;
        }

        if (WonMoneyText)
        {
            WonMoneyText.gameObject.SetActive(true);
            WonMoneyText.text = "+" + addMoney;
        }

        if (ButtonAds)
            ButtonAds.gameObject.SetActive(false);

        if (ButtonAmazon)
            ButtonAmazon.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only records an analytics event when the manager instance exists; no money or panel state
    /// changes here.
    /// </summary>
    public void BuyRessurrection()
    {
        if (AnalyticsManager.Instance)
            AnalyticsManager.Instance.pSetEventStr("Earn Gold Ressurection");
    }
}
