/*
 * Runs the games end to end through text commands given to Host.Run and checks the resulting
 * cards, places, menu panels, clocks, scenes and saved PlayerPrefs. xUnit builds a new GameTests
 * for each test, so the constructor boots the host and resets the time scale first. Most tests
 * load a chapter, story or puzzle level with one command, then click, press or wait. The helpers
 * read state back: Where finds the place holding a card face, Shown lists the active menu panels,
 * and Deal swaps in custom deal settings.
 */
using System.IO;
using System.Linq;
using FreeCell;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Engine state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays through the console start's scenes and typed commands.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Some tests leave time paused at 0 or sped up to 60, so the scale is reset here before every
    /// test.
    /// </summary>
    public GameTests()
    {
        Host.Boot();
        Time.timeScale = 1f;
    }

    static string Run(string line) => Host.Run(line);

    static Card[] Cards => Object.FindObjectsOfType<Card>();

    /// <summary>
    /// Single throws unless exactly one place holds the face, so each test's faces must be unique.
    /// The key it returns is a name such as "pile 1" or "cell 1".
    /// </summary>
    static string Where(string face) => Host.Places().Single(place => place.Value.Any(card => Host.Face(card) == face)).Key;

    /// <summary>
    /// Panels come back in Host.Menu order, so tests can compare against a one-element array.
    /// </summary>
    static GameObject[] Shown => Host.Menu.Where(panel => panel.activeSelf).ToArray();

    /// <summary>
    /// Single also checks that an old field is gone once a new one is loaded.
    /// </summary>
    static Level_Field Field => Object.FindObjectsOfType<Level_Field>().Single();

    /// <summary>
    /// A deal of the test's own settings, in a chapter scene.
    /// </summary>
    static void Deal(int cells, int suits, int stacks, int difficulty)
    {
        // The chapter scene is loaded first and the settings are written only after it, so the
        // deal started next uses them.
        Run("chapter 0");
        (FreeCellBehavior.Cells, FreeCellBehavior.Suits, FreeCellBehavior.Stacks, FreeCellBehavior.Difficulty) = (cells, suits, stacks, difficulty);
        // NewGame runs as a coroutine, and "wait 1" lets it finish before the caller looks at the
        // cards.
        FreeCellBehavior.Instance.StartCoroutine(FreeCellBehavior.Instance.NewGame(1));
        Run("wait 1");
    }

    [Fact]
    public void ChapterDealsItsCardsOnItsPilesWithItsBackground()
    {
        PlayerPrefs.SetInt("openlevelone", 2);
        string shown = Run("chapter 1");
        // Chapter 1 deals 20 cards: six piles of 3 and one of 2, since 6 × 3 + 2 = 20.
        Assert.Equal(20, Cards.Length);
        Assert.DoesNotContain(Cards, card => card.rank > 10);
        Assert.Equal(new[] { 3, 3, 3, 3, 3, 3, 2 }, Enumerable.Range(1, 7).Select(n => Host.Places()["pile " + n].Length));
        Assert.Equal("background 2", Host.Background.sprite.name);
        Assert.Contains("Transition animation: one", shown);
        Run("chapter 2");
        Assert.Equal(52, Cards.Length);
        // A full 52-card deal, and chapter 9 below deals none.
        Assert.Equal(4, Host.Places()["pile 11"].Length);
        Run("chapter 9");
        Assert.Empty(Cards);
    }

    [Fact]
    public void ClickMovesATopCardAndCountsItButNotACoveredOne()
    {
        Run("chapter 1");
        // Pile 1 holds three cards here, so index 0 is covered and index 2 is on top.
        Card covered = Host.Places()["pile 1"][0], top = Host.Places()["pile 1"][2];
        Run("click " + Host.Face(covered));
        Assert.Equal("pile 1", Where(Host.Face(covered)));
        Assert.Equal("0", Host.Moves.text);
        Run("click " + Host.Face(top));
        Assert.NotEqual("pile 1", Where(Host.Face(top)));
        Assert.Equal("1", Host.Moves.text);
    }

    [Fact]
    public void UndoTakesBackTheLastMove()
    {
        Run("chapter 1");
        // Undo is pressed before any move, and the click and undo that follow must still work.
        Run("press Undo");
        Card top = Host.Places()["pile 1"].Last();
        Run("click " + Host.Face(top));
        Run("press Undo");
        // Same checks the reference, so the very same Card object must be back on top of pile 1.
        Assert.Same(top, Host.Places()["pile 1"].Last());
    }

    [Fact]
    public void RulesRefuseWrongColourWrongRankFullCellsAndFoundationOrder()
    {
        // A, 2 and 3 of spades and hearts, one a pile, and one free cell.
        Deal(1, 2, 6, -10);
        // The single free cell takes 3S, which leaves no free cell for later clicks.
        Run("click 3S");
        Assert.Equal("cell 1", Where("3S"));
        string hearts = Where("3H");
        Run("click 3H");
        Run("click 2H");
        // The move count stays at 1 because 3H has no free cell and 2H cannot go onto a red 3 or a
        // foundation with no ace.
        Assert.Equal((hearts, "1"), (Where("3H"), Host.Moves.text));
        Run("click 2S");
        // The black 2S can go onto the red 3H, so it joins that pile.
        Assert.Equal(hearts, Where("2S"));
        Run("click AH");
        Run("click 2H");
        // Once AH is on a foundation, 2H can follow it.
        Assert.Equal("foundation 2", Where("2H"));
    }

    [Fact]
    public void LastCardOnTheFoundationsWinsAndShowsOnlyTheWinPanel()
    {
        Deal(1, 2, 2, -12);
        Run("click AS");
        Assert.Contains("Audio plays click", Run("click AH"));
        string time = Host.Clock.text;
        // The win panel does not open on the winning click, only after the wait below. The clock
        // stays frozen at the winning time.
        Assert.False(Host.Menu[2].activeSelf);
        Assert.Contains("GameManagers plays win sound", Run("wait 1"));
        Assert.Equal(new[] { Host.Menu[2] }, Shown);
        Assert.Equal(time, Host.Clock.text);
    }

    [Fact]
    public void NextGameCountsTheWinAndUnlocksTheNextChapterOrDealsAgain()
    {
        PlayerPrefs.SetInt("openlevel", 0);
        Run("chapter 1");
        SaveData.instance.countLevelsOne = 4;
        Assert.Contains("music: menu music", Run("press NextGame"));
        // Since countLevelsOne was 4, the win stores 5 as openlevelone, unlocks level 2 and goes
        // to scene 2.
        Assert.Equal((5, 2, 2), (PlayerPrefs.GetInt("openlevelone"), PlayerPrefs.GetInt("openlevel"), Host.Scene));

        Run("chapter 3");
        GameManagers before = Host.Manager;
        SaveData.instance.countLevelsThree = 2;
        Host.Manager.NextGame();
        // The background changes at once, but the scene change and the new manager only come after
        // the wait.
        Assert.Equal("background 3", Host.Background.sprite.name);
        Run("wait 1");
        Assert.Equal((3, 4), (PlayerPrefs.GetInt("openlevelthree"), Host.Scene));
        Assert.NotSame(before, Host.Manager);

        Run("chapter 8");
        SaveData.instance.countLevelsEight = 9;
        Run("press NextGame");
        // With countLevelsEight at 9, NextGame goes to scene 3 instead.
        Assert.Equal(3, Host.Scene);
    }

    [Fact]
    public void HelpPagerPausesOnTheFirstTurnAndResumesOnTheSecond()
    {
        Run("chapter 1");
        Run("press Help");
        Run("press NextImage");
        // The first page turn pauses time and shows page 1. The second resumes time with only the
        // game panel shown.
        Assert.Equal((0f, true), (Time.timeScale, Host.Pages[1].activeSelf));
        Run("press NextImage");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(new[] { Host.Menu[5] }, Shown);
    }

    [Fact]
    public void SettingsPauseOptionsOpenTheSoundPanelAndResumeGoesOn()
    {
        Run("chapter 1");
        Run("press Settings");
        Assert.Equal((0f, Host.Menu[1]), (Time.timeScale, Shown.Single()));
        Run("press Options");
        Assert.True(Host.Settings.activeSelf);
        Run("press ResumeGame");
        Assert.Equal((1f, Host.Menu[5]), (Time.timeScale, Shown.Single()));
    }

    [Fact]
    public void RestartDealsAgainMenuLeavesAfterTheAnimationAndExitQuits()
    {
        Run("chapter 1");
        GameManagers before = Host.Manager;
        Run("press RestartGame");
        Assert.NotSame(before, Host.Manager);
        Assert.Contains("Transition animation: two", Run("press Menu"));
        Assert.Equal(4, Host.Scene);
        Assert.Contains("music: menu music", Run("wait 1"));
        Assert.Equal(1, Host.Scene);
        Run("chapter 1");
        Run("press ExitGame");
        Assert.True(Host.Quit);
        Host.Quit = false;
    }

    [Fact]
    public void TimerShowsWholeMinutesAndTwoDigitSeconds()
    {
        Run("chapter 0");
        Run("wait 65");
        // 65 s is 1 × 60 + 5, giving "1:05". At scale 60, a 60 s wait adds 3600 s, for 3665 s =
        // "61:05", so minutes do not roll over into hours.
        Assert.Equal("1:05", Host.Clock.text);
        Time.timeScale = 60f;
        Run("wait 60");
        Assert.Equal("61:05", Host.Clock.text);
    }

    [Fact]
    public void StoryAfterChapterEightStartsOnPictureThreeAndEndsOnTheChapterScreen()
    {
        SaveData.instance.level = 8;
        Run("story");
        // Starting the story resets the saved level to 0, which is why the second run below takes
        // three turns and ends in scene 4.
        Assert.Equal(("story picture 3", 0), (Host.Picture.sprite.name, SaveData.instance.level));
        Run("press NextImage 2");
        Assert.Equal("story picture 5", Host.Picture.sprite.name);
        Run("press NextImage 2");
        Assert.Contains("music: menu music", Run("wait 1"));
        Assert.Equal(2, Host.Scene);
        Run("story");
        Run("press NextImage 3");
        Assert.Contains("music: level music", Run("wait 1"));
        Assert.Equal(4, Host.Scene);
    }

    [Fact]
    public void PuzzleLevelLoadsAFieldWithFourOrFiveColoursItsMusicAndBackground()
    {
        // Each pair is a level and the colour count its field must have. Every level falls at 4.3.
        foreach ((int level, int colours) in new[] { (19, 4), (20, 5), (49, 5), (50, 4) })
        {
            Assert.Contains("LevelUI animation: Fade", Run("puzzle " + level));
            Assert.Equal((colours, 4.3f), (Field.colorCount, Field.fallSpeed));
        }
        // These checks see only the last level loaded, which is 50.
        Assert.Equal("puzzle background 0", Host.Ui.GetComponent<Image>().sprite.name);
        Assert.Equal("level music 0", Audio_Setting.Instatnce._source_Music.clip.name);
    }

    [Fact]
    public void NextLevelReplacesTheFieldAndHidesThePanels()
    {
        Run("puzzle 1");
        Level_Field before = Field;
        // The panel and score are set on purpose, so the test can see the next level clear them.
        Host.Ui.Win_Panel.SetActive(true);
        Host.Ui.Add_Score = 7;
        Run("press Button_Next_Level");
        Assert.NotSame(before, Field);
        Assert.Equal(48, Object.FindObjectsOfType<SpriteRenderer>().Length);
        Assert.Equal((false, 0), (Host.Ui.Win_Panel.activeSelf, Host.Ui.Add_Score));
    }

    [Fact]
    public void LastLevelFadesOutSavesAndGoesToTheMainMenu()
    {
        PlayerPrefs.SetInt("CurrentProfile", 2);
        // With profile 2, the last level writes Cub2=1 to the prefs file at once, shows a fade
        // scene, then returns to the main menu.
        Assert.Contains("Fade screen animation: FadeOut", Run("puzzle 101"));
        Assert.Contains("Cub2=1", File.ReadAllText("PlayerPrefs.txt"));
        Run("wait 1");
        Assert.Equal(5, Host.Scene);
        Assert.Contains("music: menu music", Run("wait 1.1"));
        Assert.Equal(1, Host.Scene);
    }
}
