// The example host: it does the engine's and the scene files' part. It builds the menu (scene 0) and
// the settings (scene 1) in code, runs a frame for each line of a player's input and prints the screen.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Maps a button's object name to the button and its handler. Each builder clears it first, so
    /// only the scene last built can be clicked, and a repeated name replaces the earlier entry.
    /// </summary>
    static readonly Dictionary<string, (Button button, Action handler)> clicks = new Dictionary<string, (Button, Action)>();
    /// <summary>
    /// Step turns its elapsed time into each frame's deltaTime, so Engine.time follows the wall
    /// clock and WaitForSeconds waits pass in real time.
    /// </summary>
    static readonly Stopwatch clock = new Stopwatch();

    /// <summary>
    /// No builder is registered for scene 2, so once it loads only kept objects remain.
    /// </summary>
    public static bool Ended => Engine.quit || Engine.scene == 2;

    /// <summary>
    /// Each input line is echoed, run as one frame (two when it loads a scene) and followed by the
    /// screen. Afterwards Finish runs the pending coroutines, and the closing message checks quit
    /// before scene 2.
    /// </summary>
    public static int Main(string[] args)
    {
        Open(args.Length > 0 ? args[0] : "prefs.txt");
        Console.Write(Screen());
        string line;
        while (!Ended && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            Do(line);
            Console.Write(Screen());
        }
        Finish();
        Console.WriteLine(Engine.quit ? "The program quit."
            : Engine.scene == 2 ? "Scene 2, the game, is loaded: it is not part of these files."
            : "End of input.");
        return 0;
    }

    // A fresh world with PlayerPrefs in that file, and scene 0 loaded.
    public static void Open(string prefsFile)
    {
        // Reset clears the builders, so the scenes are registered after it. LoadScene only marks
        // scene 0; the frame in Step kills the old objects, builds the scene and runs Awake, and
        // its second frame runs Start.
        Engine.Reset(prefsFile);
        Engine.RegisterScene(0, BuildMenu);
        Engine.RegisterScene(1, BuildSettings);
        clock.Restart();
        SceneManager.LoadScene(0);
        Step(null);
    }

    // One line of input, one frame: "click NAME", "type NAME TEXT" or "key KEY".
    public static void Do(string line)
    {
        // Splitting into three parts at most keeps the spaces of a typed text: "type Name1 Player
        // 1" gives type, Name1 and "Player 1".
        string[] words = line.Split(' ', 3);
        string name = words.Length > 1 ? words[1] : "";
        // The input runs inside the frame, after Start and before Update, so scripts see it in
        // that frame's Update.
        Step(() =>
        {
            // Find sees only active objects, so a hidden field cannot be typed into.
            TMP_InputField field = GameObject.Find(name)?.GetComponent<TMP_InputField>();
            // A click needs the registered button to exist (a destroyed one equals null), be
            // active in the hierarchy and be interactable. A type line without text clears the
            // field. A key must name a KeyCode exactly, because this TryParse is case-sensitive.
            if (words[0] == "click" && clicks.TryGetValue(name, out var click) && click.button != null
                && click.button.gameObject.activeInHierarchy && click.button.interactable)
                click.handler();
            else if (words[0] == "type" && field != null && field.interactable)
                field.text = words.Length > 2 ? words[2] : "";
            else if (words[0] == "key" && Enum.TryParse(name, out KeyCode key))
                Engine.PressKey(key);
            else
                Console.WriteLine("Nothing happens: " + line);
        });
    }

    // The frames still waiting, such as the wait before quitting.
    public static void Finish()
    {
        // Runs a frame every 10 ms while any coroutine is pending, so a delayed step such as
        // quitting happens after real time has passed. It stops when no coroutines are left or
        // Ended turns true.
        while (Engine.waiting && !Ended)
        {
            Thread.Sleep(10);
            Step(null);
        }
    }

    // Every active object with its text, sprite, state and sound, and the scene that is loaded.
    public static string Screen()
    {
        // Objects print in creation order, indented two spaces per ancestor. For example, seat 1's
        // field sits under IField1 and prints as "  Name1 [Player 1]" with the default name.
        StringBuilder screen = new StringBuilder("-- scene " + Engine.scene + " --\n");
        foreach (GameObject o in Engine.Objects.Where(o => o.activeInHierarchy))
        {
            for (Transform t = o.transform.parent; t != null; t = t.parent)
                screen.Append("  ");
            screen.Append(o.name);
            TMP_Text label = o.GetComponent<TMP_Text>();
            TMP_InputField field = o.GetComponent<TMP_InputField>();
            Image image = o.GetComponent<Image>();
            AudioSource audio = o.GetComponent<AudioSource>();
            if (label != null) screen.Append(" \"" + label.text + "\"");
            if (field != null) screen.Append(" [" + field.text + "]");
            if (image != null && image.sprite != null) screen.Append(" <" + image.sprite.name + ">");
            // Only an explicit false prints the mark. For an object without a Button or field, the
            // ?. gives null, and null == false is false.
            if (o.GetComponent<Button>()?.interactable == false || field?.interactable == false) screen.Append(" (not interactable)");
            if (audio != null) screen.Append(" clip " + (audio.clip != null ? audio.clip.name : "none") + (audio.isPlaying ? ", playing" : ", stopped") + (audio.mute ? ", muted" : ""));
            screen.Append('\n');
        }
        return screen.ToString();
    }

    // A loaded scene gets one more frame, so that its Start has run before the screen is shown.
    static void Step(Action input)
    {
        // deltaTime is the clock's seconds minus Engine.time, so Engine.time catches up with the
        // real clock on each frame. The second frame is skipped when the load reached scene 2 or a
        // quit.
        if (Engine.Frame((float)clock.Elapsed.TotalSeconds - Engine.time, input) && !Ended)
            Engine.Frame((float)clock.Elapsed.TotalSeconds - Engine.time);
    }

    /// <summary>
    /// Runs inside Frame during the load, after the old objects are killed and before Awake, so
    /// MainMenu's Awake finds every field set. Music and Sound are built anew on each load; the
    /// tests expect only the first copies to remain.
    /// </summary>
    static void BuildMenu()
    {
        clicks.Clear();
        AudioSource music = Add<AudioSource>("Music");
        music.clip = Blank<AudioClip>("menuMusic");
        music.gameObject.AddComponent<MenuMusicSingleton>();
        Add<AudioSource>("Sound").gameObject.AddComponent<SoundSingleton>();

        MainMenu menu = Add<MainMenu>("MainMenu");
        Animator[] animators = { Add<Animator>("Title"), Add<Animator>("Board") };
        Button play = Clickable("Play", menu.PlayButton);
        Button continueButton = Clickable("Continue", menu.ContinueButton);
        Button newGame = Clickable("NewGame", menu.NewGameButton);
        Button settings = Clickable("Settings", menu.SettingsButton);
        TMP_InputField[] fields = new TMP_InputField[4];
        Button[] types = new Button[4], empties = new Button[4];
        for (int i = 0; i < 4; i++)
        {
            // The for variable is shared by all iterations, so each lambda needs its own copy;
            // capturing i would give every handler 4.
            int seat = i;
            // Hiding a row also hides that seat's field and both of its buttons.
            Transform row = new GameObject("IField" + (i + 1)).transform;
            fields[i] = Add<TMP_InputField>("Name" + (i + 1), row);
            types[i] = Clickable("Type" + (i + 1), () => menu.PlayerTypeButton(seat), row);
            empties[i] = Clickable("Empty" + (i + 1), () => menu.PlayerTypeButton(seat), row);
            types[i].gameObject.AddComponent<Image>();
            empties[i].gameObject.AddComponent<Image>();
            Set(menu, ("IField" + (i + 1), row));
        }
        TMP_Text quit = Add<TMP_Text>("Quit");
        Button yes = Clickable("Yes", menu.QuitYes);
        TMP_Text yesText = Add<TMP_Text>("YesText", yes.transform);
        Button no = Clickable("No", menu.QuitNo);
        TMP_Text noText = Add<TMP_Text>("NoText", no.transform);
        GameObject blackout = new GameObject("ScreenBlackout");
        // buttons holds 14 entries: the six named buttons, then the four type buttons and the four
        // empty buttons in seat order.
        Set(menu, ("buttons", new[] { play, continueButton, newGame, settings, yes, no }.Concat(types).Concat(empties).ToArray()),
            ("playText", play.gameObject.AddComponent<TMP_Text>()), ("continueText", continueButton.gameObject.AddComponent<TMP_Text>()),
            ("newGameText", newGame.gameObject.AddComponent<TMP_Text>()), ("quitText", quit),
            ("yesText", yesText), ("noText", noText),
            ("inputFields", fields), ("playerTypeButton", types), ("noneButton", empties), ("playButton", play), ("_settingsButton", settings),
            ("pcSprite", Blank<Sprite>("pc")), ("aiSprite", Blank<Sprite>("ai")),
            ("menuClickClip", Blank<AudioClip>("click")), ("gameStartClip", Blank<AudioClip>("gameStart")),
            ("playButtonTf", play.transform), ("continueButton", continueButton.transform), ("newGameButton", newGame.transform),
            ("screenBlackout", blackout.transform), ("menuAnimators", animators));
        // YesText and NoText are children of Yes and No, so they are hidden along with them.
        foreach (GameObject hidden in new[] { quit.gameObject, yes.gameObject, no.gameObject, blackout })
            hidden.SetActive(false);
    }

    static void BuildSettings()
    {
        clicks.Clear();
        SettingsMenu settings = Add<SettingsMenu>("SettingsMenu");
        // Each flag sprite is named by its Core._languages entry, so the Flag's sprite name is the
        // language.
        Sprite[] flags = Core._languages.Select(Blank<Sprite>).ToArray();
        Sprite musicOn = Blank<Sprite>("musicOn"), soundOn = Blank<Sprite>("soundOn");
        Transform background = new GameObject("Background").transform;
        TMP_Text title = Add<TMP_Text>("Title");
        Transform logo = new GameObject("Logo").transform;
        Image flag = Add<Image>("Flag");
        flag.sprite = flags[0];
        Button left = Clickable("LeftArrow", () => settings.LanguageArrow(true));
        Button right = Clickable("RightArrow", () => settings.LanguageArrow(false));
        Button musicButton = Clickable("MusicButton", settings.MusicButton);
        Button soundButton = Clickable("SoundButton", settings.SoundButton);
        Button info = Clickable("Info", settings.InfoButton);
        Button x = Clickable("X", settings.Info_xButton);
        Image musicImage = musicButton.gameObject.AddComponent<Image>(), soundImage = soundButton.gameObject.AddComponent<Image>();
        musicImage.sprite = musicOn;
        soundImage.sprite = soundOn;
        // Each string is both the object's name and the field it fills.
        foreach (string part in new[] { "infoBG", "infoGradient", "info_board", "info_blueT", "info_redT", "info_redSp", "info_bubbles", "info_dice" })
            Set(settings, (part, new GameObject(part).transform));
        TMP_Text rules1 = Add<TMP_Text>("InfoText1"), rules2 = Add<TMP_Text>("InfoText2");
        Set(settings, ("language", flag), ("languages", flags), ("soundImage", soundImage), ("musicImage", musicImage),
            ("soundSpr", soundOn), ("soundOffSpr", Blank<Sprite>("soundOff")), ("musicSpr", musicOn), ("musicOffSpr", Blank<Sprite>("musicOff")),
            ("settingsButtons", new[] { left, right, musicButton, soundButton, info }),
            ("background1", background), ("settingsTextTf", title.transform), ("dallefenLogo", logo), ("musicButton", musicButton.transform),
            ("soundButton", soundButton.transform), ("xButtonTf", x.transform), ("infoText1", rules1.transform), ("infoText2", rules2.transform),
            ("texts", new[] { title, rules1, rules2 }), ("menuClickClip", Blank<AudioClip>("click")));
    }

    static T Add<T>(string name, Transform parent = null) where T : Component, new()
    {
        GameObject o = new GameObject(name);
        o.transform.parent = parent;
        return o.AddComponent<T>();
    }

    // A button whose clicks reach that handler, as the scene wires it.
    static Button Clickable(string name, Action handler, Transform parent = null)
    {
        Button button = Add<Button>(name, parent);
        clicks[name] = (button, handler);
        return button;
    }

    // A blank placeholder for art or sound.
    static T Blank<T>(string name) where T : UnityEngine.Object, new() => new T { name = name };

    // Sets [SerializeField] fields by name, as the inspector does.
    static void Set(object target, params (string field, object value)[] fields)
    {
        // These flags find only non-public instance fields declared on the target's own type. A
        // name that is not found gives null, and SetValue then throws NullReferenceException.
        foreach (var (field, value) in fields)
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
