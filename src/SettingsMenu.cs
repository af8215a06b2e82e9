/*
 * Drives the settings screen. It loads language, music and sound state from the same PlayerPrefs
 * keys the main menu uses, lets the player cycle languages and toggle music and sound, and swaps
 * between the settings view and an info view. Each change is written to PlayerPrefs at once, and
 * every language change re-translates the three texts. Escape and the back button return to build
 * index 0.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class SettingsMenu : MonoBehaviour
{
    [SerializeField] private Image language;
    [SerializeField] private Sprite[] languages;

    [SerializeField] private Image soundImage, musicImage;
    [SerializeField] private Sprite soundSpr, soundOffSpr, musicSpr, musicOffSpr;
    [SerializeField] private Button[] settingsButtons;
    /// <summary>
    /// Grouped so that InfoButton and HideInfo can swap the settings view (background, title, logo,
    /// buttons, language flag) with the info view (the info images and infoText1/2).
    /// </summary>
    [SerializeField] private Transform musicButton, soundButton, infoText1, infoText2, background1, xButtonTf, infoBG, infoGradient, info_board, info_blueT, info_redT, info_redSp, info_bubbles, info_dice, settingsTextTf, dallefenLogo;

    /// <summary>
    /// Indexes both the languages sprites and Core._languages. The two arrays need the same order
    /// and length, or the flag and the text language will not match.
    /// </summary>
    private int currentLanguage;
    /// <summary>
    /// True while the info view is showing. Escape and the x button decide what to do based on it.
    /// </summary>
    private bool isInfoScreen;
    private AudioSource music, sound;
    [SerializeField] private AudioClip menuClickClip;

    [SerializeField] private TMP_Text[] texts; // 0 - SETTINGS, 1, 2 - DICE EFFECTS

    private void Awake()
    {
        if (PlayerPrefs.HasKey("language"))
        {
            currentLanguage = PlayerPrefs.GetInt("language");
            language.sprite = languages[currentLanguage];
            // Localization is set up before TranslateMenuTexts, which reads from it.
            LocalizationManager.i.init(Core._languages[PlayerPrefs.GetInt("language")]);
        }
        else
        {
            // Unlike the main menu, this does not write the missing key. The flag image keeps the
            // sprite it was given in the scene.
            currentLanguage = 0;
            LocalizationManager.i.init("English");
        }

        TranslateMenuTexts();

        // Uses the same name lookups as the main menu, so these objects must exist in this scene
        // or have been kept from an earlier one.
        music = GameObject.Find("Music").GetComponent<AudioSource>();
        sound = GameObject.Find("Sound").GetComponent<AudioSource>();
    }

    private void Start()
    {
        // The info view starts hidden, so the scene always opens on the settings view.
        infoBG.gameObject.SetActive(false);
        infoGradient.gameObject.SetActive(false);
        info_board.gameObject.SetActive(false);
        info_blueT.gameObject.SetActive(false);
        info_redT.gameObject.SetActive(false);
        info_redSp.gameObject.SetActive(false);
        info_bubbles.gameObject.SetActive(false);
        info_dice.gameObject.SetActive(false);
        infoText1.gameObject.SetActive(false);
        infoText2.gameObject.SetActive(false);

        // Without a music key, the icon keeps its scene sprite and playback is left as it is. With
        // a key, only 1 shows the on icon and only 0 stops playback.
        if (PlayerPrefs.HasKey("music"))
        {
            int music = PlayerPrefs.GetInt("music");
            if (music == 1)
                musicImage.sprite = musicSpr;
            else
                musicImage.sprite = musicOffSpr;

            if (music == 0)
            {
                this.music.Stop();
                this.music.mute = true;
            }
            else
            {
                if (!this.music.isPlaying) this.music.Play();
                this.music.mute = false;
            }
        }
        if (PlayerPrefs.HasKey("sound"))
        {
            int sound = PlayerPrefs.GetInt("sound");
            if (sound == 0)
            {
                this.sound.Stop();
                this.sound.mute = true;
            }
            else
                this.sound.mute = false;

            if (sound == 1)
                soundImage.sprite = soundSpr;
            else
                soundImage.sprite = soundOffSpr;
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape from the info view only closes it. Otherwise it loads build index 0 at once,
            // without the click sound or button lock that BackButton applies.
            if (isInfoScreen) Info_xButton();
            else SceneManager.LoadScene(0);
        }
    }

    public void LanguageArrow(bool left)
    {
        if (left)
        {
            // Wraps in both directions. With n sprites, left from 0 goes to n − 1, and right from
            // n − 1 goes to 0.
            if (currentLanguage <= 0)
                currentLanguage = languages.Length - 1;
            else
                currentLanguage--;
        }
        else
        {
            if (currentLanguage >= languages.Length - 1)
                currentLanguage = 0;
            else
                currentLanguage++;
        }

        // The index is stored before it is read back for setup, so the new language also holds in
        // the next scene.
        PlayerPrefs.SetInt("language", currentLanguage);
        language.sprite = languages[currentLanguage];
        LocalizationManager.i.init(Core._languages[PlayerPrefs.GetInt("language")]);

        TranslateMenuTexts();

        sound.Stop();
        sound.clip = menuClickClip;
        sound.Play();
    }

    public void InfoButton()
    {
        for (int i = 0; i < settingsButtons.Length; i++)
            settingsButtons[i].gameObject.SetActive(false);
        language.gameObject.SetActive(false);
        settingsTextTf.gameObject.SetActive(false);
        dallefenLogo.gameObject.SetActive(false);
        background1.gameObject.SetActive(false);

        infoBG.gameObject.SetActive(true);
        infoGradient.gameObject.SetActive(true);
        info_board.gameObject.SetActive(true);
        info_blueT.gameObject.SetActive(true);
        info_redT.gameObject.SetActive(true);
        info_redSp.gameObject.SetActive(true);
        info_bubbles.gameObject.SetActive(true);
        info_dice.gameObject.SetActive(true);
        infoText1.gameObject.SetActive(true);
        infoText2.gameObject.SetActive(true);
        isInfoScreen = true;

        sound.Stop();
        sound.clip = menuClickClip;
        sound.Play();
    }

    public void Info_xButton()
    {
        // From the settings view, the x button acts as the back button.
        if (isInfoScreen) HideInfo();
        else BackButton();
    }

    public void HideInfo()
    {
        infoBG.gameObject.SetActive(false);
        infoGradient.gameObject.SetActive(false);
        info_board.gameObject.SetActive(false);
        info_blueT.gameObject.SetActive(false);
        info_redT.gameObject.SetActive(false);
        info_redSp.gameObject.SetActive(false);
        info_bubbles.gameObject.SetActive(false);
        info_dice.gameObject.SetActive(false);
        infoText1.gameObject.SetActive(false);
        infoText2.gameObject.SetActive(false);

        background1.gameObject.SetActive(true);
        settingsTextTf.gameObject.SetActive(true);
        language.gameObject.SetActive(true);
        dallefenLogo.gameObject.SetActive(true);
        for (int i = 0; i < settingsButtons.Length; i++)
            settingsButtons[i].gameObject.SetActive(true);
        isInfoScreen = false;

        sound.Stop();
        sound.clip = menuClickClip;
        sound.Play();
    }

    public void MusicButton()
    {
        int music;
        if (PlayerPrefs.HasKey("music"))
            music = PlayerPrefs.GetInt("music");
        else
            music = 1; // = is on

        // Turning off stops and mutes the music. Turning on calls Play only when stopped, so music
        // that is still running is not restarted.
        if (music == 1)
        {
            musicImage.sprite = musicOffSpr;
            PlayerPrefs.SetInt("music", 0);
            this.music.Stop();
            this.music.mute = true;
        }
        else
        {
            musicImage.sprite = musicSpr;
            PlayerPrefs.SetInt("music", 1);
            if (!this.music.isPlaying) this.music.Play();
            this.music.mute = false;
        }

        sound.Stop();
        sound.clip = menuClickClip;
        sound.Play();
    }

    public void SoundButton()
    {
        int sound;
        if (PlayerPrefs.HasKey("sound"))
            sound = PlayerPrefs.GetInt("sound");
        else
            sound = 1; // = is on

        if (sound == 1)
        {
            this.sound.Stop();
            this.sound.mute = true;

            soundImage.sprite = soundOffSpr;
            PlayerPrefs.SetInt("sound", 0);
        }
        else
        {
            this.sound.mute = false;

            soundImage.sprite = soundSpr;
            PlayerPrefs.SetInt("sound", 1);
        }

        // The click plays after the toggle, so it is heard only when sound has just been turned
        // on. When turning off, the source is already muted.
        this.sound.Stop();
        this.sound.clip = menuClickClip;
        this.sound.Play();
    }

    public void BackButton()
    {
        // Buttons are made non-interactable, so repeated taps do nothing before the load of build
        // index 0 takes effect.
        for (int i = 0; i < settingsButtons.Length; i++)
            settingsButtons[i].interactable = false;
        sound.Stop();
        sound.clip = menuClickClip;
        sound.Play();
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Called again after every language change, so the three texts follow the new language.
    /// </summary>
    private void TranslateMenuTexts()
    {
        texts[0].text = LocalizationManager.i.GetText("SETTINGS");
        texts[1].text = LocalizationManager.i.GetText("throw6");
        texts[2].text = LocalizationManager.i.GetText("destroy");
    }
}
