/*
 * Runs a step-by-step tutorial over a list of panels. ViewTutorial switches the menu to its
 * tutorial state, disables player and bot control and shows the first panel. Each NextStep hides
 * the current panel's objects, shows the next panel, and labels the button PLAY on the last one.
 * Stepping past the end stores the seen flag, returns to the game menu, re-enables both
 * controllers and shows an ad.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialController : MonoBehaviour
{
    public MenuManager menuManager;
    public PlayerController playerController;
    public BotController botController;

    public List<TutorialPanel> panels;

    public Text eventText;
    public Image continueButtonImage;
    public Text continueButtonText;
    public Sprite continueSprite;
    public Sprite playSprite;

    private int step;
    private int panelsCount;

    private Color clrActive = Color.white;
    private Color clrNotActive = new Color(0.1f, 0.1f, 0.1f, 0.5f);

    private void Awake()
    {
        // The count is cached here; ViewTutorial recounts if it is still 0.
        panelsCount = panels.Count;
    }

    public void ViewTutorial()
    {
        if (panelsCount == 0)
        {
            panelsCount = panels.Count;
        }
        // Without a MenuManager nothing happens, and the controllers stay enabled.
        if (menuManager)
        {
            menuManager.SetMenuState(MenuState.Tutorial);
            if (playerController)
            {
                playerController.enabled = false;
            }
            if (botController)
            {
                botController.enabled = false;
            }
            // Starting at -1 lets the NextStep call below show panel 0 without hiding anything.
            step = -1;
            NextStep();
        }
    }

    public void NextStep()
    {
        // Only a valid current index is hidden, so the first call from -1 skips this.
        if (step >= 0 && step < panelsCount)
        {
            panels[step].DeactivateElements();
        }
        
        step++;

        if (step < panelsCount)
        {
            panels[step].ViewPanel();
            if (eventText)
            {
                eventText.text = panels[step].text;
            }

            if (continueButtonImage && continueSprite && playSprite)
            {
                // Example: with 3 panels, steps 0 and 1 show the continue sprite and step 2 shows
                // the play sprite.
                continueButtonImage.sprite = (step != panelsCount - 1) ? continueSprite : playSprite;
            }

            if (continueButtonText)
            {
                continueButtonText.text = (step != panelsCount - 1) ? "CONTINUE" : "PLAY";
            }
        }
        else
        {
            // Marks the tutorial as seen, which PrefsController checks before showing it again.
            PlayerPrefs.SetInt("veiwTutorial", 1);
            if (menuManager)
            {
                menuManager.SetMenuState(MenuState.Game);
            }

            if (GameInterface.Instance)
            {
                GameInterface.Instance.SetEventText("Tap to screen for start", 3f);
            }
            if (playerController)
            {
                playerController.enabled = true;
            }
            if (botController)
            {
                botController.enabled = true;
            }

            if (AdsManager.Instance) AdsManager.Instance.Show("missiontrigger1");
        }
    }
}

/// <summary>
/// One tutorial page: its text, the objects shown while it is current, and the objects hidden when
/// it opens.
/// </summary>
[System.Serializable]
public class TutorialPanel
{
    public string text;
    public Image[] images;
    public GameObject[] viewedObjects;
    public GameObject[] deactivateObjects;

    public void ViewPanel()
    {
        foreach (GameObject go in viewedObjects)
        {
            if (go)
            {
                go.SetActive(true);
            }
        }

        foreach (GameObject go in deactivateObjects)
        {
            if (go)
            {
                go.SetActive(false);
            }
        }
    }

    public void DeactivateElements()
    {
        // Hides only the shown objects; anything ViewPanel turned off stays off.
        foreach (GameObject go in viewedObjects)
        {
            if (go)
            {
                go.SetActive(false);
            }
        }
    }
}
