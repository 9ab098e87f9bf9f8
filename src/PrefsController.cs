/*
 * Reads the saved gender, tutorial mode and difficulty at scene start and passes them to
 * MainController. It starts interval ads in tutorial mode and pauses them otherwise, then shows
 * the tutorial when needed. Instance is set in this Awake, so other scripts can read it only after
 * that runs.
 */
using UnityEngine;

public class PrefsController : MonoBehaviour
{
    public static PrefsController Instance { get; private set; }

    [Header("Controllers: ")]
    public MainController mainCtrl;
    public GameInterface gameInterface;
    public TutorialController tutorialController;

    [HideInInspector] public bool playerIsMale;
    [HideInInspector] public bool isTutorial;
    [HideInInspector] public GameDifficulty diff;

    private void Awake()
    {
        Instance = this;
        
        // A missing key counts as male, because the default 1 matches.
        playerIsMale = PlayerPrefs.GetInt("gender", 1) == 1;

        isTutorial = (PlayerPrefs.GetInt("isTutorial") == 1);
        diff = (GameDifficulty)PlayerPrefs.GetInt("difficulty", 0);

        if (mainCtrl)
        {
            mainCtrl.Init(playerIsMale, diff, isTutorial);
        }
        
        if (isTutorial)
        {
            if (AdsManager.Instance) AdsManager.Instance.StartIntervalAd();
        }
        else
        {
            if (AdsManager.Instance) AdsManager.Instance.PauseIntervalAd();
        }

        if (tutorialController)
        {
            // Shown in tutorial mode, or when the stored flag is missing or 0. Finishing the
            // tutorial stores 1.
            if (isTutorial || (!PlayerPrefs.HasKey("veiwTutorial") || (PlayerPrefs.HasKey("veiwTutorial") && PlayerPrefs.GetInt("veiwTutorial") == 0)))
            {
                tutorialController.ViewTutorial();
            }
        }
    }
}
