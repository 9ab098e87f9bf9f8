/*
 * Binds the sound and music sliders to the soundVolume and musicVolume PlayerPrefs keys and keeps
 * the on/off button sprites in step. Awake loads the stored values, with 1 as the default, then
 * wires listeners that save both values when either slider moves. The buttons toggle a slider
 * between 0 and 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsManager : MonoBehaviour
{
    [Header("GUI")]
    public Slider soundSlider;
    public Slider musicSlider;
    public Text licensesText;

    [Header("Sound")]
    public Image soundButtonImage;
    public Sprite soundSpriteOn;
    public Sprite soundSpriteOff;

    [Header("Music")]
    public Image musicButtonImage;
    public Sprite musicSpriteOn;
    public Sprite musicSpriteOff;

    private static SettingsManager instance;
    public static SettingsManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<SettingsManager>();
                if (instance == null)
                {
                    // When the scene has no SettingsManager, a new GameObject carrying the
                    // component is created.
                    instance = new GameObject("SettingsManager", 
                        typeof(SettingsManager)).GetComponent<SettingsManager>();
                }
            }

            return instance;
        }
    }

    void Awake()
    {
        // Listeners are not attached yet, so setting the sliders here fires nothing;
        // LoadPlayerPrefs therefore calls OnSoundValueChanged itself to set the sprites.
        LoadPlayerPrefs();

        soundSlider.onValueChanged.AddListener((a) => { OnSoundValueChanged(); });
        musicSlider.onValueChanged.AddListener((a) => { OnSoundValueChanged(); });
    }

    void OnSoundValueChanged()
    {
        // Both keys are written whichever slider changed.
        PlayerPrefs.SetFloat("soundVolume", soundSlider.value);
        PlayerPrefs.SetFloat("musicVolume", musicSlider.value);
        SetMusicButtonSprite();
        SetSoundButtonSprite();
    }

    void LoadPlayerPrefs()
    {
        soundSlider.value = PlayerPrefs.GetFloat("soundVolume", 1f);
        musicSlider.value = PlayerPrefs.GetFloat("musicVolume", 1f);
        OnSoundValueChanged();
    }

    public void MusicButtonClick()
    {
        // The 0.1 threshold means 0.05 counts as off and becomes 1, while 0.5 becomes 0; the value
        // change also fires the slider listener.
        musicSlider.value = musicSlider.value > 0.1f ? 0f : 1f;
        PlayerPrefs.SetFloat("musicVolume", musicSlider.value);
        OnSoundValueChanged();
    }

    public void SoundButtonClick()
    {
        soundSlider.value = soundSlider.value > 0.1f ? 0f : 1f;
        PlayerPrefs.SetFloat("soundVolume", soundSlider.value);
        OnSoundValueChanged();
    }

    void SetSoundButtonSprite()
    {
        if (soundButtonImage && soundSpriteOn != null && soundSpriteOff != null)
        {
            // Any level above 0 shows the on sprite.
            soundButtonImage.sprite = soundSlider.value > 0 ? soundSpriteOn : soundSpriteOff;
        }
    }

    void SetMusicButtonSprite()
    {
        if (musicButtonImage && musicSpriteOn != null && musicSpriteOff != null)
        {
            musicButtonImage.sprite = musicSlider.value > 0 ? musicSpriteOn : musicSpriteOff;
        }
    }
}
