/*
 * Drives the menu and settings scenes through the example host as a player would, then checks the
 * objects, sprites, texts, sounds and stored keys that result. Each test writes its PlayerPrefs
 * lines with Open, which also loads scene 0 in a fresh world, then feeds input lines through Do,
 * one frame each. Any and Get reach objects whether shown or not, while Shown asks GameObject.Find
 * and so sees only active ones.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is static: one test at a time, each in a fresh world.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The jobs of the menu and settings scenes, driven through the example host as a player drives them.
public class JobTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own empty temp file, which
    /// Dispose deletes.
    /// </summary>
    readonly string prefs = Path.GetTempFileName();

    public void Dispose() => File.Delete(prefs);

    // A fresh world with these PlayerPrefs lines, scene 0 open, then the player's input.
    void Open(params string[] lines)
    {
        // Each line reads "int KEY VALUE" or "string KEY VALUE"; passing no lines leaves the prefs
        // empty.
        File.WriteAllLines(prefs, lines);
        Program.Open(prefs);
    }

    /// <summary>
    /// Each line is a frame of its own, so a key pressed in one line is gone by the next.
    /// </summary>
    static void Do(params string[] lines)
    {
        foreach (string line in lines)
            Program.Do(line);
    }

    // Any object of the scene, shown or not; GameObject.Find finds only the shown ones.
    static GameObject Any(string name) => Engine.Objects.First(o => o.name == name);

    /// <summary>
    /// Any throws when no object has that name, and a missing component gives null.
    /// </summary>
    static T Get<T>(string name) => Any(name).GetComponent<T>();

    static string Sprite(string name) => Get<Image>(name).sprite?.name;

    static bool Shown(string name) => GameObject.Find(name) != null;

    /// <summary>
    /// Looked up on each use, so after a reload it gives whichever copy is left.
    /// </summary>
    static AudioSource Music => Get<AudioSource>("Music");

    static AudioSource Sound => Get<AudioSource>("Sound");

    [Fact]
    public void MenuOpensWithoutSave()
    {
        // With no keys stored, the menu stores language 0, plays unmuted music and shows the
        // setup: seat 1 is a pc, seats 2 to 4 are ai, the texts are English, and Continue and
        // NewGame are hidden.
        Open();

        Assert.Equal(0, PlayerPrefs.GetInt("language"));
        Assert.True(PlayerPrefs.HasKey("language"));
        Assert.Equal(Get<Animator>("Title").GetBool("fromRight"), Get<Animator>("Board").GetBool("fromRight"));
        Assert.True(Music.isPlaying);
        Assert.False(Music.mute);
        Assert.False(Sound.mute);
        Assert.Equal("PLAY", Get<TMP_Text>("Play").text);
        Assert.True(Shown("Name4"));
        Assert.False(Shown("Continue") || Shown("NewGame"));
        Assert.Equal(new[] { "Player 1", "Player 4" }, new[] { Get<TMP_InputField>("Name1").text, Get<TMP_InputField>("Name4").text });
        Assert.Equal(new[] { "pc", "ai", "ai", "ai" }, new[] { Sprite("Type1"), Sprite("Type2"), Sprite("Type3"), Sprite("Type4") });
        Assert.False(Shown("Empty1"));
        Assert.False(Shown("Quit") || Shown("Yes") || Shown("ScreenBlackout"));
    }

    [Fact]
    public void MenuOpensWithSaveStoredNamesSeatsAndLanguage()
    {
        // diceSave 1 marks a saved game, so Continue and NewGame show instead of Play and the seat
        // rows. Types map 0 to pc, 1 to ai and 2 to empty, so seat 2 is empty. Language 1 is
        // German, and music 0 and sound 0 mute both sources.
        Open("int diceSave 1", "int language 1", "string P1_Name Anna", "int P1_Type 0", "int P2_Type 2", "int P3_Type 1", "int P4_Type 0",
            "int music 0", "int sound 0");

        Assert.Equal("Fortsetzen", Get<TMP_Text>("Continue").text);
        Assert.Equal("Neues Spiel", Get<TMP_Text>("NewGame").text);
        Assert.Equal("Möchtest du das Spiel beenden?", Get<TMP_Text>("Quit").text);
        Assert.False(Shown("Play") || Shown("IField1"));
        Assert.Equal("Anna", Get<TMP_InputField>("Name1").text);
        Assert.Equal("Spieler 2", Get<TMP_InputField>("Name2").text);
        // activeSelf is used because the seat rows are hidden, so Shown would be false for both
        // buttons.
        Assert.False(Any("Type2").activeSelf);
        Assert.True(Any("Empty2").activeSelf);
        Assert.Equal(new[] { "pc", "ai", "pc" }, new[] { Sprite("Type1"), Sprite("Type3"), Sprite("Type4") });
        Assert.False(Music.isPlaying);
        Assert.True(Music.mute && Sound.mute);
    }

    [Fact]
    public void SeatTypesCycleByTheRules()
    {
        Open();

        // The only pc stays pc.
        Do("click Type1");
        Assert.Equal("pc", Sprite("Type1"));
        Assert.Equal("click", Sound.clip.name);
        Assert.True(Sound.isPlaying);

        // ai -> none while a pc remains and three or more are seated.
        Do("click Type2", "click Type3");
        Assert.True(Shown("Empty2") && Shown("Empty3"));
        Assert.False(Shown("Type2"));
        // Seat 3 is stored as 2, empty, once its Empty button shows.
        Assert.Equal(2, PlayerPrefs.GetInt("P3_Type"));

        // Two seated: ai -> pc; then a second pc lets pc -> ai; none -> pc.
        Do("click Type4", "click Type1", "click Empty2");
        Assert.Equal(new[] { "ai", "pc", "pc" }, new[] { Sprite("Type1"), Sprite("Type2"), Sprite("Type4") });
        // Seat 3 stays empty, so the stored types read 1, 0, 2, 0: ai, pc, empty, pc.
        Assert.Equal(new[] { 1, 0, 2, 0 }, new[] { "P1_Type", "P2_Type", "P3_Type", "P4_Type" }.Select(PlayerPrefs.GetInt));
    }

    [Fact]
    public void TypedNameIsSavedDefaultIsNot()
    {
        Open("string P1_Name Ann");

        // Setting a stored name back to the default drops it.
        Do("type Name1 Player 1", "type Name2 Bob", "click Settings");

        // Settings leaves the menu before the names are read back. Only Name2 differs from its
        // default, so only it is stored.
        Assert.Equal("Bob", PlayerPrefs.GetString("P2_Name"));
        Assert.False(PlayerPrefs.HasKey("P1_Name"));
    }

    [Fact]
    public void PlayStartsTheGameWithTheJingleWhenMusicIsOn()
    {
        Open();
        Button play = Get<Button>("Play");

        // Play loads scene 2, which has no builder, so only kept objects remain: Music is gone
        // while Sound plays the start clip.
        Do("type Name1 Anna", "click Play");

        Assert.Equal(2, Engine.scene);
        Assert.False(play.interactable);
        Assert.Equal("Anna", PlayerPrefs.GetString("P1_Name"));
        Assert.Equal(1, PlayerPrefs.GetInt("P2_Type"));
        Assert.Null(GameObject.Find("Music"));
        Assert.Equal("gameStart", Sound.clip.name);
        Assert.True(Sound.isPlaying);

        // A fresh world on the same file, now with music off: the clip is set but not played.
        Open("int music 0");
        Do("click Play");
        Assert.Equal("gameStart", Sound.clip.name);
        Assert.False(Sound.isPlaying);
    }

    [Fact]
    public void ContinueStartsTheGame()
    {
        Open("int diceSave 1");

        Do("click Continue");

        Assert.Equal(2, Engine.scene);
        Assert.Null(GameObject.Find("Music"));
        Assert.True(Sound.isPlaying && Sound.clip.name == "gameStart");
        Assert.Equal(1, PlayerPrefs.GetInt("P4_Type"));
    }

    [Fact]
    public void NewGameDeletesTheSaveAndReopensTheMenu()
    {
        // Every key of the saved game is set to 1, and a name is stored too.
        string[] save = { "currentPlayer", "diceSave", "isOnBoard", "didPass6", "isHome", "isInFinish", "currentStepIndex", "stepCount", "homeIndex" };
        Open(save.Select(key => "int " + key + " 1").Append("string P1_Name Anna").ToArray());

        Do("click NewGame");

        // New game reloads scene 0 without the save keys, so the setup form returns with the seat
        // types written and the stored name kept.
        Assert.Equal(0, Engine.scene);
        Assert.All(save, key => Assert.False(PlayerPrefs.HasKey(key)));
        Assert.True(PlayerPrefs.HasKey("P4_Type"));
        Assert.True(Shown("Play") && Shown("Name1"));
        Assert.False(Shown("Continue"));
        Assert.Equal("Anna", Get<TMP_InputField>("Name1").text);
    }

    [Fact]
    public void QuitDialogOpensClosesAndQuits()
    {
        Open();

        // Escape opens the dialog: the setup hides, Settings stops being interactable and the
        // click sound plays.
        Do("key Escape");
        Assert.Equal("Do you want to quit the game?", GameObject.Find("Quit").GetComponent<TMP_Text>().text);
        Assert.Equal(new[] { "Yes", "No" }, new[] { Get<TMP_Text>("YesText").text, Get<TMP_Text>("NoText").text });
        Assert.True(Shown("YesText") && Shown("NoText") && Shown("ScreenBlackout"));
        Assert.False(Shown("Play") || Shown("IField1"));
        Assert.False(Get<Button>("Settings").interactable);
        Assert.True(Sound.isPlaying && Sound.clip.name == "click");

        Do("key Escape");
        Assert.False(Shown("Quit") || Shown("Yes") || Shown("ScreenBlackout"));
        Assert.True(Shown("Play") && Shown("IField4") && Get<Button>("Settings").interactable);

        Do("key Escape", "click No");
        Assert.False(Shown("Quit"));
        Assert.True(Shown("Play"));

        // From the defaults, Type2 turns seat 2 from ai to empty, since four are seated and a pc
        // remains, so P2_Type reads 2. Yes saves at once but quits only after a wait.
        Do("click Type2", "type Name1 Anna", "key Escape", "click Yes");
        float clickedAt = Engine.time;
        Assert.False(Engine.quit);
        Assert.Equal("Anna", PlayerPrefs.GetString("P1_Name"));
        Assert.Equal(2, PlayerPrefs.GetInt("P2_Type"));
        // Finish runs real-time frames until the waiting coroutine has called quit; the wait lasts
        // at least 0.3 seconds of engine time.
        Program.Finish();
        Assert.True(Engine.quit);
        Assert.True(Engine.time - clickedAt >= 0.3f);
    }

    [Fact]
    public void SettingsButtonSavesAndOpensSettings()
    {
        Open();
        Button play = Get<Button>("Play");
        TMP_InputField name = Get<TMP_InputField>("Name1");

        // play and name are held from before the load; the test expects both to be set
        // non-interactable before scene 1 replaced them.
        Do("type Name1 Anna", "click Settings");

        Assert.Equal(1, Engine.scene);
        Assert.False(play.interactable || name.interactable);
        Assert.Equal("Anna", PlayerPrefs.GetString("P1_Name"));
        Assert.True(PlayerPrefs.HasKey("P1_Type"));
    }

    [Fact]
    public void ReopenedMenuKeepsOneMusicAndOneSound()
    {
        Open();
        // The first copies are held, so Assert.Same below shows that the reload kept them rather
        // than new ones.
        AudioSource music = Music, sound = Sound;
        float openedAt = Engine.time;

        Do("click Settings", "key Escape");

        Assert.Equal(0, Engine.scene);
        Assert.Single(Engine.Objects, o => o.name == "Music");
        Assert.Single(Engine.Objects, o => o.name == "Sound");
        Assert.Same(music, Music);
        Assert.Same(sound, Sound);
        Assert.True(music.isPlaying);
        // time counts from the last Play, so this holds only if the music was not restarted since
        // the menu first opened.
        Assert.True(music.time >= Engine.time - openedAt);
    }

    [Fact]
    public void SettingsOpenWithStoredLanguageAndSound()
    {
        // Language 3 gives the French flag, the fourth entry. Music 0 and sound 0 show both off
        // sprites and mute both sources.
        Open("int language 3", "int music 0", "int sound 0");

        Do("click Settings");

        Assert.Equal("French", Sprite("Flag"));
        Assert.Equal("PARAMÈTRES", Get<TMP_Text>("Title").text);
        Assert.Equal("Un six fait sortir un pion et donne un nouveau lancer.", Get<TMP_Text>("InfoText1").text);
        Assert.Equal("Tomber sur le pion d'un adversaire le renvoie à la maison.", Get<TMP_Text>("InfoText2").text);
        Assert.Equal(new[] { "musicOff", "soundOff" }, new[] { Sprite("MusicButton"), Sprite("SoundButton") });
        Assert.True(Music.mute && !Music.isPlaying && Sound.mute);
        Assert.False(Shown("infoBG") || Shown("info_dice") || Shown("InfoText1") || Shown("InfoText2"));
    }

    [Fact]
    public void LanguageArrowsWrapAround()
    {
        Open();
        Do("click Settings");

        // Left from language 0 wraps to 6, Russian; right from 6 wraps back to 0; right again
        // gives 1, German.
        Do("click LeftArrow");
        Assert.Equal(6, PlayerPrefs.GetInt("language"));
        Assert.Equal("Russian", Sprite("Flag"));
        Assert.Equal("НАСТРОЙКИ", Get<TMP_Text>("Title").text);

        Do("click RightArrow");
        Assert.Equal(0, PlayerPrefs.GetInt("language"));
        Assert.Equal("SETTINGS", Get<TMP_Text>("Title").text);

        Do("click RightArrow");
        Assert.Equal("German", Sprite("Flag"));
        Assert.Equal("Wer auf einer gegnerischen Figur landet, schickt sie zurück nach Hause.", Get<TMP_Text>("InfoText2").text);

        // X with no overlay open goes back to the menu, whose texts now follow German.
        Do("click X");
        Assert.Equal("SPIELEN", Get<TMP_Text>("Play").text);
    }

    [Fact]
    public void MusicTurnsOffAndOn()
    {
        Open();
        // MusicButton stores 0 and stops and mutes the music; a second click stores 1, plays the
        // music and unmutes it.
        Do("click Settings", "click MusicButton");
        Assert.Equal("musicOff", Sprite("MusicButton"));
        Assert.Equal(0, PlayerPrefs.GetInt("music"));
        Assert.True(!Music.isPlaying && Music.mute);

        Do("click MusicButton");
        Assert.Equal("musicOn", Sprite("MusicButton"));
        Assert.Equal(1, PlayerPrefs.GetInt("music"));
        Assert.True(Music.isPlaying && !Music.mute);
    }

    [Fact]
    public void SoundTurnsOffAndOn()
    {
        Open();
        // SoundButton stores 0 or 1 and sets the Sound's mute to match, as it sets the sprite.
        Do("click Settings", "click SoundButton");
        Assert.Equal("soundOff", Sprite("SoundButton"));
        Assert.Equal(0, PlayerPrefs.GetInt("sound"));
        Assert.True(Sound.mute);

        Do("click SoundButton");
        Assert.Equal("soundOn", Sprite("SoundButton"));
        Assert.Equal(1, PlayerPrefs.GetInt("sound"));
        Assert.False(Sound.mute);
    }

    [Fact]
    public void RulesOverlayOpensClosesAndGoesBack()
    {
        Open();
        Do("click Settings", "click Info");
        Assert.True(Shown("infoBG") && Shown("info_board") && Shown("InfoText1") && Shown("InfoText2") && Shown("X"));
        Assert.False(Shown("LeftArrow") || Shown("Info") || Shown("Flag") || Shown("Title") || Shown("Logo") || Shown("Background"));

        Do("click X");
        Assert.False(Shown("infoBG") || Shown("InfoText1"));
        Assert.True(Shown("LeftArrow") && Shown("Info") && Shown("Flag") && Shown("Title") && Shown("Logo") && Shown("Background"));

        // With the overlay open, Escape closes only the overlay; a second Escape leaves settings.
        Do("click Info", "key Escape");
        Assert.Equal(1, Engine.scene);
        Assert.False(Shown("infoBG"));
        Assert.True(Shown("MusicButton"));

        Do("key Escape");
        Assert.Equal(0, Engine.scene);

        Do("click Settings", "click X");
        Assert.Equal(0, Engine.scene);
    }

    [Fact]
    public void LocalizationGivesTextsOfTheNamedLanguage()
    {
        // An unknown key gives an empty text, and an unknown language name falls back to English.
        LocalizationManager.i.init("Italian");
        Assert.Equal("Nuova partita", LocalizationManager.i.GetText("New_game"));
        Assert.Equal("", LocalizationManager.i.GetText("nothing"));

        LocalizationManager.i.init("Klingon");
        Assert.Equal("New game", LocalizationManager.i.GetText("New_game"));

        // pt-BR is expected to climb to its neutral parent pt, named Portuguese. The invariant
        // culture stops the climb at once and has no matching name, which gives Unknown. The old
        // culture is put back in finally for later tests.
        CultureInfo culture = CultureInfo.CurrentUICulture;
        try
        {
            CultureInfo.CurrentUICulture = new CultureInfo("pt-BR");
            Assert.Equal(SystemLanguage.Portuguese, LocalizationManager.GetApplicationSystemLanguage());
            CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
            Assert.Equal(SystemLanguage.Unknown, LocalizationManager.GetApplicationSystemLanguage());
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
        }
    }
}
