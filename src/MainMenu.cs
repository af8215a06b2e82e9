/*
 * Runs the start menu. Awake restores language, music and sound settings from PlayerPrefs and
 * picks a random slide-in direction, and Start then fills four player name fields and type buttons
 * from saved keys. PlayerTypeButton cycles each slot between pc, ai and none. Every exit path
 * (play, continue, new game, settings and quit) first writes types and names back to PlayerPrefs.
 * Whether the diceSave key exists decides if the name-entry layout or the continue/new-game layout
 * is shown, both at start and after the quit dialog closes, and Escape toggles that dialog behind
 * a blackout.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using static Core;

public class MainMenu : MonoBehaviour
{
    /// <summary>
    /// PlayButton and SettingsButton make these non-interactable, so further clicks do nothing
    /// while the next scene loads.
    /// </summary>
    [SerializeField] private Button[] buttons;
    [SerializeField] private TMP_Text playText, continueText, newGameText, quitText, yesText, noText;
    [SerializeField] private TMP_InputField[] inputFields;
    /// <summary>
    /// Both arrays are indexed by player slot 0–3 and work as a pair per slot. The type button
    /// shows pcSprite or aiSprite, the none button stands for an empty slot, and the code keeps
    /// only one of the two active.
    /// </summary>
    [SerializeField] private Button[] playerTypeButton, noneButton;
    [SerializeField] private Button playButton, _settingsButton;
    [SerializeField] private Sprite pcSprite, aiSprite;

    /// <summary>
    /// Holds one entry per slot and is created in Start. SavePlayerTypes reads it, so no saving
    /// path may run before Start.
    /// </summary>
    private PlayerType[] playerTypes;
    /// <summary>
    /// These are the numbers of ai and pc slots, recomputed from playerTypes after every change.
    /// PlayerTypeButton tests them before it changes a slot.
    /// </summary>
    private int AIsCount, PCsCount;
    private int currentLanguage;
    private AudioSource music, sound;
    [SerializeField] private AudioClip menuClickClip, gameStartClip;

    /// <summary>
    /// SetMenuLayout and ShowQuitDialog switch these on and off as whole objects. The text inside
    /// the name fields is reached through inputFields instead.
    /// </summary>
    [SerializeField] private Transform playButtonTf, IField1, IField2, IField3, IField4, continueButton, newGameButton, screenBlackout;

    [SerializeField] private Animator[] menuAnimators;
    /// <summary>
    /// True while the quit dialog is open. Update uses it to decide whether Escape opens or closes
    /// the dialog.
    /// </summary>
    private bool showingQuitDialog = false;

    private string[] _languages = { "English", "German", "Spanish", "French", "Italian", "Portuguese", "Russian" };

    void Awake()
    {
        // MENU ANIMATION - PICK RANDOM DIRECTION

        int direction = Random.Range(0, 2);
        // direction is 0 or 1, because the upper bound of the int Random.Range is exclusive.
        // Inactive animators are skipped and keep whatever fromRight value they already had.
        for (int i = 0; i < menuAnimators.Length; i++)
        {
            if (menuAnimators[i].isActiveAndEnabled)
            {
                if (direction == 0)
                    menuAnimators[i].SetBool("fromRight", true);
                else
                    menuAnimators[i].SetBool("fromRight", false);
            }  
        }

        // SET STATIC VARIABLES

        if (PlayerPrefs.HasKey("language"))
            currentLanguage = PlayerPrefs.GetInt("language");
        else
        {
            // On first launch index 0 is also written back, so the language key exists from then
            // on.
            currentLanguage = 0;
            PlayerPrefs.SetInt("language", 0);
        }

        // The stored index must lie within Core._languages. Localization has to be set up here,
        // before Start asks it for any text.
        LocalizationManager.i.init(Core._languages[currentLanguage]);

        // Both objects are looked up by name. If either one is missing, GameObject.Find returns
        // null and the GetComponent call throws.
        music = GameObject.Find("Music").GetComponent<AudioSource>();
        sound = GameObject.Find("Sound").GetComponent<AudioSource>();

        // A missing key counts as on (1). Only an explicit 0 turns the music off.
        int _music = PlayerPrefs.HasKey("music") ? PlayerPrefs.GetInt("music") : 1;

        if (_music == 0)
        {
            music.Stop();
            music.mute = true;
        }
        else
        {
            // Play is called only when the music is not already playing, so music that kept
            // running across a scene change does not restart from the beginning.
            if (!music.isPlaying) music.Play();
            music.mute = false;
        }

        int _sound = PlayerPrefs.HasKey("sound") ? PlayerPrefs.GetInt("sound") : 1;

        if (_sound == 0)
        {
            // Turning sound on starts no playback here. The source plays only when a click or
            // start clip is assigned to it later.
            sound.Stop();
            sound.mute = true;
        }
        else sound.mute = false;
    }

    private void Start()
    {
        // With a saved game the name fields and the Play button are hidden, and Continue and New
        // game are shown instead.
        SetMenuLayout(PlayerPrefs.HasKey("diceSave"));

        // PLAYER NAMES

        string[] _playerNames = new string[4];

        // Default names are the localized word plus a space and the slot number, e.g. " 2" for
        // index 1. These are the same strings ManageNameSaves treats as reserved.
        string playerText = LocalizationManager.i.GetText("Player");

        _playerNames[0] = PlayerPrefs.HasKey("P1_Name") ? PlayerPrefs.GetString("P1_Name") : playerText + " 1";
        _playerNames[1] = PlayerPrefs.HasKey("P2_Name") ? PlayerPrefs.GetString("P2_Name") : playerText + " 2";
        _playerNames[2] = PlayerPrefs.HasKey("P3_Name") ? PlayerPrefs.GetString("P3_Name") : playerText + " 3";
        _playerNames[3] = PlayerPrefs.HasKey("P4_Name") ? PlayerPrefs.GetString("P4_Name") : playerText + " 4";

        // Assumes inputFields holds at least four fields in slot order.
        for (int i = 0; i < _playerNames.Length; i++)
            inputFields[i].text = _playerNames[i];

        playerTypes = new PlayerType[4];

        // UI TEXTS
        
        playText.text = LocalizationManager.i.GetText("PLAY");
        continueText.text = LocalizationManager.i.GetText("Continue");
        newGameText.text = LocalizationManager.i.GetText("New_game");
        quitText.text = LocalizationManager.i.GetText("quit");
        noText.text = LocalizationManager.i.GetText("no");
        yesText.text = LocalizationManager.i.GetText("yes");

        // PLAYER TYPES

        if (!PlayerPrefs.HasKey("P1_Type"))
        {
            // With no saved types, slot 1 is human and the other three are AI. That gives PCsCount
            // 1 and AIsCount 3.
            playerTypes[0] = PlayerType.pc;
            playerTypes[1] = PlayerType.ai;
            playerTypes[2] = PlayerType.ai;
            playerTypes[3] = PlayerType.ai;
        }
        else
        {
            // PLAYER STATES
            
            playerTypes[0] = (PlayerType)PlayerPrefs.GetInt("P1_Type");
            // Only P1_Type is checked. A missing key for slots 2–4 reads as 0 from GetInt and is
            // cast to whichever PlayerType has that value.
            playerTypes[1] = (PlayerType)PlayerPrefs.GetInt("P2_Type");
            playerTypes[2] = (PlayerType)PlayerPrefs.GetInt("P3_Type");
            playerTypes[3] = (PlayerType)PlayerPrefs.GetInt("P4_Type");
        }

        // SET BUTTONS UP FOR PLAYERS

        SetPlayerTypeButtonImage(0);
        SetPlayerTypeButtonImage(1);
        SetPlayerTypeButtonImage(2);
        SetPlayerTypeButtonImage(3);

        // UPDATE COUNT

        int ais = 0;
        int players = 0;
        // Slots of type none count toward neither total.
        for (int i = 0; i < 4; i++)
        {
            if (playerTypes[i] == PlayerType.ai) ais++;
            if (playerTypes[i] == PlayerType.pc) players++;
        }
        AIsCount = ais;
        PCsCount = players;
    }

    private void Update()
    {
        // Escape opens the dialog with a click sound. If the dialog is already open, Escape closes
        // it through QuitNo, which plays its own click.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Back button
            if (!showingQuitDialog)
            {
                sound.Stop();
                sound.clip = menuClickClip;
                sound.Play();
                ShowQuitDialog();
            }
            else
            {
                QuitNo();
            }
        }
    }

    private void ShowQuitDialog()
    {
        showingQuitDialog = true;

        // Hides both possible layouts, whichever one is current. HideQuitDialog rebuilds the
        // correct one afterwards.
        playButton.gameObject.SetActive(false);
        continueButton.gameObject.SetActive(false);
        newGameButton.gameObject.SetActive(false);
        IField1.gameObject.SetActive(false);
        IField2.gameObject.SetActive(false);
        IField3.gameObject.SetActive(false);
        IField4.gameObject.SetActive(false);
        // The settings button stays visible but cannot be pressed while the dialog is open.
        _settingsButton.interactable = false;
        screenBlackout.gameObject.SetActive(true);

        quitText.gameObject.SetActive(true);
        // The yes and no buttons are switched through the parent objects of their texts.
        noText.transform.parent.gameObject.SetActive(true);
        yesText.transform.parent.gameObject.SetActive(true);
    }
    
    private void HideQuitDialog()
    {
        quitText.gameObject.SetActive(false);
        noText.transform.parent.gameObject.SetActive(false);
        yesText.transform.parent.gameObject.SetActive(false);
        screenBlackout.gameObject.SetActive(false);
        _settingsButton.interactable = true;

        // Restores only the layout that matches whether a save exists, rather than re-enabling
        // everything ShowQuitDialog hid.
        SetMenuLayout(PlayerPrefs.HasKey("diceSave"));
    }

    public void QuitNo()
    {
        showingQuitDialog = false;

        sound.Stop();
        sound.clip = menuClickClip;
        sound.Play();

        HideQuitDialog();
    }

    public void QuitYes()
    {
        // SAVE PLAYER STATES

        SavePlayerTypes();

        // SAVE PLAYER NAMES

        ManageNameSaves();

        // QUIT APPLICATION AFTER SOUND IS DONE
        StartCoroutine(WaitAndQuitApplication(0.3f));
    }

    IEnumerator WaitAndQuitApplication(float seconds)
    {
        // WaitForSeconds counts scaled time, so the quit waits for Time.timeScale to be above
        // zero. Application.Quit has no effect inside the Unity editor.
        yield return new WaitForSeconds(seconds);
        Application.Quit();
    }

    /// <summary>
    /// Only redraws the slot from playerTypes; unlike PlayerTypeButton it never changes or saves
    /// the type. A value outside the three cases leaves both buttons as they were.
    /// </summary>
    private void SetPlayerTypeButtonImage(int playerId)
    {
        switch (playerTypes[playerId])
        {
            case PlayerType.ai:
                noneButton[playerId].gameObject.SetActive(false);
                playerTypeButton[playerId].GetComponent<Image>().sprite = aiSprite;
                playerTypeButton[playerId].gameObject.SetActive(true);
                break;
            case PlayerType.none: 
                playerTypeButton[playerId].gameObject.SetActive(false);
                noneButton[playerId].gameObject.SetActive(true);
                break;
            case PlayerType.pc:
                noneButton[playerId].gameObject.SetActive(false);
                playerTypeButton[playerId].GetComponent<Image>().sprite = pcSprite;
                playerTypeButton[playerId].gameObject.SetActive(true);
                break;
        }
    }

    public void PlayButton()
    {
        for (int i = 0; i < buttons.Length; i++)
            buttons[i].interactable = false;

        // Types and names are written before the scene load, because this component does not
        // outlive it.
        SavePlayerTypes();
        ManageNameSaves();

        music.Stop();
        // Destroying the Music object ends the menu music rather than letting it carry into the
        // loaded scene.
        Destroy(GameObject.Find("Music"));
        sound.Stop();
        sound.clip = gameStartClip;

        // The start jingle plays when music is on. A missing key counts as on, as in Awake.
        if (!PlayerPrefs.HasKey("music") || PlayerPrefs.GetInt("music") == 1)
            sound.Play();

        SceneManager.LoadScene(2);
    }

    public void ContinueButton()
    {
        SavePlayerTypes();
        ManageNameSaves();
        // PlayButton saves again and loads build index 2. The save keys are left in place, so the
        // stored game is kept.
        PlayButton();
    }

    public void NewGameButton()
    {
        SavePlayerTypes();
        ManageNameSaves();
        // Removes diceSave along with the other save keys, so SetMenuLayout will pick the
        // name-entry layout from then on.
        DeleteGameSave();

        // Loads build index 0, the same scene the settings screen returns to.
        SceneManager.LoadScene(0);
    }

    private void SetMenuLayout(bool hasSave)
    {
        if (hasSave)
        {
            playButton.gameObject.SetActive(false);
            IField1.gameObject.SetActive(false);
            IField2.gameObject.SetActive(false);
            IField3.gameObject.SetActive(false);
            IField4.gameObject.SetActive(false);

            continueButton.gameObject.SetActive(true);
            newGameButton.gameObject.SetActive(true);
        }
        else
        {
            continueButton.gameObject.SetActive(false);
            newGameButton.gameObject.SetActive(false);

            IField1.gameObject.SetActive(true);
            IField2.gameObject.SetActive(true);
            IField3.gameObject.SetActive(true);
            IField4.gameObject.SetActive(true);
            playButton.gameObject.SetActive(true);
        }
    }

    private void DeleteGameSave()
    {
        // Only these keys are cleared. Player names, player types, language, music and sound
        // settings all survive a new game.
        PlayerPrefs.DeleteKey("currentPlayer");
        PlayerPrefs.DeleteKey("diceSave");

        PlayerPrefs.DeleteKey("isOnBoard");
        PlayerPrefs.DeleteKey("didPass6");
        PlayerPrefs.DeleteKey("isHome");
        PlayerPrefs.DeleteKey("isInFinish");
        PlayerPrefs.DeleteKey("currentStepIndex");

        PlayerPrefs.DeleteKey("stepCount");
        PlayerPrefs.DeleteKey("homeIndex");
    }

    /// <summary>
    /// Cycles a slot pc → ai → none → pc. If the starting assignment already had at least one human
    /// and at least two occupied slots, both rules stay true. An ai slot that cannot become none
    /// turns pc instead.
    /// </summary>
    public void PlayerTypeButton(int playerId)
    {
        PlayerType playerType = playerTypes[playerId];
        switch (playerType)
        {
            case PlayerType.pc:
                // A human becomes AI only if another human remains. With PCsCount 1 the click
                // changes nothing, but the type is still saved and the click still sounds.
                if (PCsCount >= 2)
                {
                    noneButton[playerId].gameObject.SetActive(false);
                    playerTypeButton[playerId].GetComponent<Image>().sprite = aiSprite;
                    playerTypeButton[playerId].gameObject.SetActive(true);

                    playerTypes[playerId] = PlayerType.ai;
                }
                break;
            case PlayerType.ai:
                // Worked example from pc, ai, ai, ai (PCs 1, AIs 3): clicking slot 1 gives none,
                // since 1+3 ≥ 3. Slot 2 then also gives none, since 1+2 ≥ 3. Now 1+1 = 2, so
                // clicking slot 3 makes it pc instead of leaving a single player.
                if (PCsCount >= 1 && AIsCount + PCsCount >= 3)
                {
                    playerTypeButton[playerId].gameObject.SetActive(false);
                    noneButton[playerId].gameObject.SetActive(true);

                    playerTypes[playerId] = PlayerType.none;
                }
                else
                {
                    noneButton[playerId].gameObject.SetActive(false);
                    playerTypeButton[playerId].GetComponent<Image>().sprite = pcSprite;
                    playerTypeButton[playerId].gameObject.SetActive(true);

                    playerTypes[playerId] = PlayerType.pc;
                }
                break;
            case PlayerType.none:
                noneButton[playerId].gameObject.SetActive(false);
                playerTypeButton[playerId].GetComponent<Image>().sprite = pcSprite;
                playerTypeButton[playerId].gameObject.SetActive(true);

                playerTypes[playerId] = PlayerType.pc;
                break;
        }
        // Only the key of the clicked slot is written right away. A playerId outside 0–3 would
        // already have thrown at the array index above.
        switch (playerId)
        {
            case 0:
                PlayerPrefs.SetInt("P1_Type", (int)playerTypes[0]);
                break;
            case 1:
                PlayerPrefs.SetInt("P2_Type", (int)playerTypes[1]);
                break;
            case 2:
                PlayerPrefs.SetInt("P3_Type", (int)playerTypes[2]);
                break;
            case 3:
                PlayerPrefs.SetInt("P4_Type", (int)playerTypes[3]);
                break;
        }

        // The counts are recomputed after the change, because the branches above tested the values
        // from before it.
        int ais = 0;
        int players = 0;
        for (int i = 0; i < 4; i++)
        {
            if (playerTypes[i] == PlayerType.ai) ais++;
            if (playerTypes[i] == PlayerType.pc) players++;
        }
        AIsCount = ais;
        PCsCount = players;

        sound.Stop();
        sound.clip = menuClickClip;
        sound.Play();
    }

    public void SettingsButton()
    {
        // Buttons and name fields are locked, so no edits or clicks land between saving and
        // loading build index 1.
        for (int i = 0; i < buttons.Length; i++)
            buttons[i].interactable = false;

        for (int i = 0; i < inputFields.Length; i++)
            inputFields[i].interactable = false;

        sound.Stop();
        sound.clip = menuClickClip;
        sound.Play();

        // Names are saved from the fields as they are now, so typed names survive the trip to
        // settings and back.
        SavePlayerTypes();
        ManageNameSaves();

        SceneManager.LoadScene(1);
    }

    /// <summary>
    /// The enum values are stored as ints and Start casts them back. The enum's numeric values must
    /// therefore stay the same for saved types to keep their meaning.
    /// </summary>
    private void SavePlayerTypes()
    {
        PlayerPrefs.SetInt("P1_Type", (int)playerTypes[0]);
        PlayerPrefs.SetInt("P2_Type", (int)playerTypes[1]);
        PlayerPrefs.SetInt("P3_Type", (int)playerTypes[2]);
        PlayerPrefs.SetInt("P4_Type", (int)playerTypes[3]);
    }

    /// <summary>
    /// A name equal to the current localized default is not written, and removes a previously
    /// stored custom name so the default shows next time.
    /// </summary>
    private void ManageNameSaves()
    {
        // DON'T SAVE RESERVED NAMES

        string playerText = LocalizationManager.i.GetText("Player");
        string reservedName_1 = playerText + " 1";
        string reservedName_2 = playerText + " 2";
        string reservedName_3 = playerText + " 3";
        string reservedName_4 = playerText + " 4";

        // Example: if the field still reads the localized word plus " 1", P1_Name is deleted. Any
        // other text, including an empty field, is stored and shown as-is next time, because Start
        // only checks HasKey.
        if (inputFields[0].text != reservedName_1)
            PlayerPrefs.SetString("P1_Name", inputFields[0].text);
        else PlayerPrefs.DeleteKey("P1_Name");
        if (inputFields[1].text != reservedName_2)
            PlayerPrefs.SetString("P2_Name", inputFields[1].text);
        else PlayerPrefs.DeleteKey("P2_Name");
        if (inputFields[2].text != reservedName_3)
            PlayerPrefs.SetString("P3_Name", inputFields[2].text);
        else PlayerPrefs.DeleteKey("P3_Name");
        if (inputFields[3].text != reservedName_4)
            PlayerPrefs.SetString("P4_Name", inputFields[3].text);
        else PlayerPrefs.DeleteKey("P4_Name");
    }
}
