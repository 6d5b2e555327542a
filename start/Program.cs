// The console start: it does the engine's part for the game's scripts. It builds each scene as its
// inspector would, with blank placeholder sprites and clips named so that they can be shown, turns
// typed commands into the player's input, runs frames and prints what the player would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using FreeCell;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

Host.Boot();
// Reading stops at the end of input or once Quit is true, which the quitting handler from Boot
// sets when a script calls Application.Quit.
for (string line; !Host.Quit && (line = Console.ReadLine()) != null;)
{
    try
    {
        Console.WriteLine(Host.Run(line));
    }
    catch (Exception e)
    {
        // A failing command, such as click with a face that no active card shows, prints its
        // exception's message, and the loop reads the next line.
        Console.WriteLine("error: " + e.Message);
    }
}

public static class Host
{
    public static bool Quit;
    public static int Scene;
    public static Level_Machine Machine;
    public static GameObject Settings;
    /// <summary>
    /// Load clears Manager and Level, then Deal sets Manager and Puzzle sets Level, so press and
    /// Show reach only the current scene's script.
    /// </summary>
    public static GameManagers Manager;
    public static GameObject[] Menu, Pages;
    public static SpriteRenderer Background;
    public static Image Picture;
    public static TextMeshProUGUI Moves, Clock;
    public static Level Level;
    public static Level_UI Ui;

    /// <summary>
    /// The objects that outlast scenes: the sound settings with the shared Level_Machine asset.
    /// </summary>
    public static void Boot()
    {
        // Instatnce is set by Audio_Setting.Awake, so a second Boot builds nothing twice.
        if (Audio_Setting.Instatnce != null)
        {
            return;
        }
        Machine = new Level_Machine
        {
            Background = Sprites("puzzle background", 3),
            Music_Clip_Menu = new[] { new AudioClip { name = "menu music" } },
            Music_Clip_Level = Enumerable.Range(0, 4).Select(n => new AudioClip { name = "level music " + n }).ToArray(),
        };
        // The audio object stays inactive until Script has set its fields, so Awake runs with them
        // in place, and the DontDestroyOnLoad call in that Awake keeps the object across scenes.
        GameObject audio = Make("Audio", false);
        // As a child of the kept audio object, the settings panel is no scene root, so a scene
        // change does not destroy it.
        Settings = Make("sound settings", false, audio.transform);
        Script<Audio_Setting>(audio, "_source_Music", audio.AddComponent<AudioSource>(), "_level_Machine", Machine,
            "_source_FX", audio.AddComponent<AudioSource>(), "_clip_FX_Menu", new[] { new AudioClip { name = "click" } }, "_panel_Setting", Settings);
        audio.SetActive(true);
        // LoadScene only records the index, and the new scene is built at the end of the next
        // frame, which is why Run runs frames after a command.
        SceneManager.loader = Load;
        Application.quitting += () => Quit = true;
    }

    /// <summary>
    /// One typed command, then a second of frames (64 a second), and what the player sees.
    /// </summary>
    public static string Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Without wait a command runs 64 frames; "wait 0.5" runs 32, and "wait 0.01" still runs
        // one, since frame 0 is below 0.64.
        float seconds = 1;
        switch (words.FirstOrDefault())
        {
            case "chapter":
                // Scene 4 is the deal, which Deal(false) builds with a FreeCell table.
                SaveData.instance.level = int.Parse(words[1]);
                SceneManager.LoadScene(4);
                break;
            case "story":
                SceneManager.LoadScene(3);
                break;
            case "puzzle":
                Machine.Level = int.Parse(words[1]);
                SceneManager.LoadScene(5);
                break;
            case "click":
                // Faces are sprite names such as AS, 10H or KD; the message goes by name because
                // Card's handler is private.
                Object.FindObjectsOfType<Card>().First(card => Face(card) == words[1]).gameObject.SendMessage("OnMouseDown");
                break;
            case "press":
                // Words after the name become int arguments for a public method with exactly that
                // many int parameters, called on Manager in the deal scenes and on Level
                // otherwise; no match, or neither script, ends in an error line.
                object[] args = words.Skip(2).Select(word => (object)int.Parse(word)).ToArray();
                MonoBehaviour target = (MonoBehaviour)Manager ?? Level;
                // DoNotWrapExceptions lets the script's own exception message reach the error
                // line.
                target.GetType().GetMethod(words[1], args.Select(arg => arg.GetType()).ToArray())
                    .Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
                break;
            case "wait":
                seconds = float.Parse(words[1], CultureInfo.InvariantCulture);
                break;
            default:
                return "commands: chapter N, story, puzzle N, click FACE, press NAME [N], wait S";
        }
        for (int frame = 0; frame < seconds * 64; frame++)
        {
            Engine.Frame(1 / 64f);
        }
        return Show();
    }

    /// <summary>
    /// Builds a scene of the build list: 3 the story, 4 the deal, 5 the cube puzzle. Scenes 1 and 2
    /// are not part of this code.
    /// </summary>
    static void Load(int index)
    {
        Scene = index;
        // EndFrame has already destroyed the old scene's roots; clearing these keeps Show and
        // press off those scripts.
        Manager = null;
        Level = null;
        if (index == 3 || index == 4)
        {
            Deal(index == 3);
        }
        else if (index == 5)
        {
            Puzzle();
        }
        else
        {
            Engine.Log.Add("loaded scene " + index + (index == 1 ? ", the main menu" : ", the chapter screen") + " (not part of this code)");
        }
    }

    static void Deal(bool endgame)
    {
        if (!endgame)
        {
            // The prefab card is inactive, so no FindObjectsOfType call finds it, and click and
            // Places never see it.
            GameObject card = Make("Card", false);
            card.AddComponent<SpriteRenderer>();
            // Suits come in the order S H C D and ranks from A to K, so index suit * 13 + rank - 1
            // matches FreeCellBehavior's faces: suit 1 with rank 10 gives index 22, "10H", and the
            // odd suits H and D are the red ones.
            Sprite[] faces = "SHCD".SelectMany(suit => "A 2 3 4 5 6 7 8 9 10 J Q K".Split(' ').Select(rank => new Sprite { name = rank + suit })).ToArray();
            GameObject freeCell = Make("FreeCell", false);
            Script<FreeCellBehavior>(freeCell, "cardPrefab", card.AddComponent<Card>(), "faces", faces);
            freeCell.SetActive(true);
        }
        // The manager stays inactive while Script sets its fields and is activated below, so its
        // Awake and OnEnable see them.
        GameObject manager = Make("GameManagers", false);
        manager.AddComponent<AudioSource>().clip = new AudioClip { name = "win sound" };
        // Only "game" starts visible; the help pages are children of "help", so Show lists page 1
        // only while "help" is active.
        Menu = new[] { "menu 0", "settings", "win", "menu 3", "help", "game" }.Select(name => Make(name, name == "game")).ToArray();
        Pages = new[] { Make("help page 1", true, Menu[4].transform), Make("help page 2", false, Menu[4].transform) };
        Background = Make("Background").AddComponent<SpriteRenderer>();
        Sprite[] pictures = Sprites("story picture", 7);
        Picture = Make("Story").AddComponent<Image>();
        Picture.sprite = pictures[0];
        Moves = Make("Moves").AddComponent<TextMeshProUGUI>();
        Moves.text = "0";
        Clock = Make("Timer").AddComponent<TextMeshProUGUI>();
        Manager = Script<GameManagers>(manager, "anim", Make("Transition").AddComponent<Animator>(), "Background", Background.gameObject,
            "sprites", Sprites("background", 11), "endgame", endgame, "menu", Menu, "text", Moves, "img", Pages,
            "sprite", pictures, "background", Picture, "timeeer", Clock);
        manager.SetActive(true);
    }

    static void Puzzle()
    {
        GameObject cube = Make("Cube", false);
        cube.AddComponent<SpriteRenderer>();
        // Level_Field picks from the first colorCount of these colours.
        Sprite[] colours = new[] { "red", "green", "blue", "yellow", "purple" }.Select(name => new Sprite { name = name }).ToArray();
        // This field goes to Level as _pref_level_Field and stays inactive, so it never runs
        // Start, and Show lists only active Level_Field objects.
        GameObject field = Make("Field", false);
        Script<Level_Field>(field, "_pref_Cube", cube, "_sprite_Colors", colours);
        GameObject ui = Make("LevelUI");
        // The tag lets FindGameObjectWithTag("LevelUI") reach this object, and its Image holds the
        // background that Show reports.
        ui.tag = "LevelUI";
        ui.AddComponent<Image>();
        Ui = Script<Level_UI>(ui, "Win_Panel", Make("win panel", false), "Loose_Panel", Make("lose panel", false), "Animator_FadeOut", ui.AddComponent<Animator>());
        GameObject fade = Make("Fade screen");
        fade.AddComponent<Animator>();
        fade.AddComponent<Fade_Screen>();
        GameObject level = Make("Level", false);
        Level = Script<Level>(level, "_scene_Machine", Machine, "_pref_level_Field", field.GetComponent<Level_Field>(), "_level_UI", Ui);
        level.SetActive(true);
    }

    /// <summary>
    /// What the player sees and hears now.
    /// </summary>
    public static string Show()
    {
        var lines = new List<string> { "scene " + Scene };
        if (Manager != null && Scene == 3)
        {
            lines.Add("picture: " + Picture.sprite.name);
        }
        else if (Manager != null)
        {
            // A panel is listed when it and its parent are active; for a root panel the parent
            // check gives null, and null != false passes.
            lines.Add("panels: " + string.Join(", ", Menu.Concat(Pages).Where(panel => panel.activeSelf && panel.transform.parent?.gameObject.activeSelf != false).Select(panel => panel.name)));
            lines.Add($"moves: {Moves.text}  time: {Clock.text}  background: {Background.sprite?.name}");
            lines.AddRange(Places().Select(place => place.Key + ": " + string.Join(" ", place.Value.Select(Face))));
        }
        if (Level != null)
        {
            string panels = string.Join("", new[] { Ui.Win_Panel, Ui.Loose_Panel }.Where(panel => panel.activeSelf).Select(panel => ", " + panel.name));
            lines.Add($"level {Machine.Level}  score: {Ui.Add_Score}  background: {Ui.GetComponent<Image>().sprite?.name}{panels}");
            foreach (Level_Field field in Object.FindObjectsOfType<Level_Field>())
            {
                lines.Add($"field: {field.colorCount} colours, falling at {field.fallSpeed}");
                // Cubes are the field's children, grouped by rounded height with the top row first
                // and each row left to right; a falling cube at y 12.4 prints in row 12.
                lines.AddRange(Object.FindObjectsOfType<SpriteRenderer>().Where(cube => cube.transform.parent == field.transform)
                    .GroupBy(cube => (int)Math.Round(cube.transform.position.y)).OrderByDescending(row => row.Key)
                    .Select(row => string.Join(" ", row.OrderBy(cube => cube.transform.position.x).Select(cube => cube.sprite.name))));
            }
        }
        if (Settings.activeSelf)
        {
            lines.Add("sound settings panel open");
        }
        lines.Add("music: " + Audio_Setting.Instatnce._source_Music.clip?.name);
        lines.AddRange(Engine.Log);
        // The log is cleared after printing, so each reply shows only what happened since the last
        // one.
        Engine.Log.Clear();
        return string.Join(Environment.NewLine, lines);
    }

    /// <summary>
    /// Each pile, free cell and foundation with its cards, read from where the cards lie.
    /// </summary>
    public static Dictionary<string, Card[]> Places()
    {
        // The places are read back from the card positions that FreeCellBehavior's Layout sets.
        Card[] cards = Object.FindObjectsOfType<Card>();
        var places = new Dictionary<string, Card[]>();
        // Cells and foundations lie at y 1 and piles at y 0 and below, so y above 0.5 picks the
        // top row, and x is rounded to the column; Layout sets z to minus the card's index, so
        // ordering by -z puts the bottom card first.
        void Add(string name, int column, bool top) => places[name] = cards
            .Where(card => card.transform.position.y > 0.5f == top && Math.Round(card.transform.position.x) == column)
            .OrderBy(card => -card.transform.position.z).ToArray();
        for (int n = 0; n < FreeCellBehavior.Stacks; n++)
        {
            Add("pile " + (n + 1), n, false);
        }
        for (int n = 0; n < FreeCellBehavior.Cells; n++)
        {
            Add("cell " + (n + 1), n, true);
        }
        for (int n = 0; n < FreeCellBehavior.Suits; n++)
        {
            // Foundations follow the cells in the top row: with 4 cells, foundation 1 is in column
            // 4.
            Add("foundation " + (n + 1), FreeCellBehavior.Cells + n, true);
        }
        return places;
    }

    public static string Face(Card card) => card.GetComponent<SpriteRenderer>().sprite.name;

    static Sprite[] Sprites(string name, int count) => Enumerable.Range(0, count).Select(n => new Sprite { name = name + " " + n }).ToArray();

    static GameObject Make(string name, bool active = true, Transform parent = null)
    {
        var made = new GameObject(name);
        // AddComponent on an inactive object runs no Awake, so objects that will get fields are
        // made inactive.
        made.SetActive(active);
        made.transform.parent = parent;
        return made;
    }

    /// <summary>
    /// Adds a script and sets its fields by name, as the inspector does.
    /// </summary>
    static T Script<T>(GameObject target, params object[] fields) where T : Component
    {
        T script = target.AddComponent<T>();
        for (int n = 0; n < fields.Length; n += 2)
        {
            // Fields come in name and value pairs and may be private; for a name that GetField
            // can't find it gives null, and SetValue then throws.
            typeof(T).GetField((string)fields[n], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(script, fields[n + 1]);
        }
        return script;
    }
}
