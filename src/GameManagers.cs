/*
 * Runs one FreeCell play screen and its menus. On wake it reads the chosen chapter from SaveData,
 * sets FreeCellBehavior's static cell, suit and stack counts, starts a deal with a random seed,
 * and picks the background from a saved progress count. While play is true, Update advances a
 * clock label. The static Card.action and FreeCellBehavior.winner events, hooked in OnEnable and
 * unhooked in OnDisable, drive the move counter and the win panel. NextGame raises the chapter's
 * progress count, saves it, and then either reloads scene 4 for another deal or, once the
 * chapter's target is reached, stores the next chapter under "openlevel" and loads another scene;
 * with endgame set, the object instead runs a picture slideshow stepped by NextImage(int).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FreeCell;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;

public class GameManagers : MonoBehaviour
{
   
    /// <summary>
    /// Receives trigger "one" from StartGame when the scene opens and trigger "two" from each exit
    /// coroutine before the scene changes.
    /// </summary>
    [Header("Anim")]
    [SerializeField] private Animator anim;

    [Header("Background")]
    [SerializeField] private GameObject Background;
    [Header("Sprites Background")]
    [SerializeField] private Sprite[] sprites;

    [Header("End")]
    [SerializeField] bool endgame;
    [Header("Menu")]
    [SerializeField] private GameObject[] menu;
    [SerializeField]
    private TextMeshProUGUI text;
    private int moveCount;
    /// <summary>
    /// Shared SaveData singleton: its level field selects the chapter in Awake and NextGame, and
    /// its per-chapter counters mirror the "openlevel..." PlayerPrefs keys.
    /// </summary>
    private SaveData instance;
    private Audio_Setting audio;
    [Header("Help")]
    [SerializeField] private GameObject[] img;
    [SerializeField] private int imag;
    [Header("Backgrounds")]
    [SerializeField] private Sprite[] sprite;


    [SerializeField] Image background;
    [SerializeField]
    private int indexer;
    private float timer;
    [SerializeField] TextMeshProUGUI timeeer;
    /// <summary>
    /// Lets Update advance the clock; OpenWin and NextGame set it false to freeze the shown time.
    /// </summary>
    private bool play = true;

    /// <summary>
    /// Plays the opening animation as soon as the scene starts.
    /// </summary>
    void Start()
    {
        StartCoroutine(StartGame());
    }
    private IEnumerator StartGame()
    {
        anim.SetTrigger("one");
        yield break;
    }
    /// <summary>
    /// These three coroutines wait 1.5 seconds so the "two" animation can finish before the
    /// scene changes. Time.timeScale is reset to 1 because WaitForSeconds uses scaled time and a
    /// paused game would otherwise never leave.
    /// </summary>
    private IEnumerator ExitToMainMenu()
    {
        anim.SetTrigger("two");
        yield return new WaitForSeconds(1.5f);
        Time.timeScale = 1f;
        audio._source_Music.clip = audio._level_Machine.Music_Clip_Menu[0];
        audio._source_Music.Play();
        SceneManager.LoadScene(1);
    }
    private IEnumerator ExitToChapters()
    {
        anim.SetTrigger("two");
        yield return new WaitForSeconds(1.5f);
        Time.timeScale = 1f;
        audio._source_Music.clip = audio._level_Machine.Music_Clip_Menu[0];
        audio._source_Music.Play();
        SceneManager.LoadScene(2);
    }
    private IEnumerator InGame()
    {
        anim.SetTrigger("two");
        yield return new WaitForSeconds(1.5f);
        Time.timeScale = 1f;
        // Random.Range with int bounds excludes the maximum, so this picks clip 0 to 3, and
        // Music_Clip_Level needs at least four clips.
        audio._source_Music.clip = audio._level_Machine.Music_Clip_Level[Random.Range(0, 4)];
        audio._source_Music.Play();
        SceneManager.LoadScene(4);
    }
    void Awake()
    {
        // Awake runs before Start and before any button handler, so audio and instance are set
        // here for every other method; both singletons must already be assigned when this object
        // wakes.
        audio = Audio_Setting.Instatnce;

        instance = SaveData.instance;
        if (!endgame)
        {
            // Each chapter from 1 to 8 has its own cell, suit and stack counts. Only chapter 1
            // lowers Difficulty; the others deal full suits. Any other level value starts no deal
            // and leaves the background unchanged.
            FreeCellBehavior.Difficulty = 0;
            switch (instance.level)
            {
                case 1:
                    {
                        FreeCellBehavior.Cells = 3;
                        FreeCellBehavior.Suits = 2;
                        FreeCellBehavior.Stacks = 7;
                        FreeCellBehavior.Difficulty = -3;
                        // The four statics are assigned before the coroutine starts, because the
                        // coroutine's first step runs right away inside StartCoroutine and reads
                        // them there. For int bounds, Random.Range returns a seed from 1 to 19999.
                        // The coroutine runs on FreeCellBehavior's own object.
                        FreeCellBehavior.Instance.StartCoroutine(FreeCellBehavior.Instance.NewGame(Random.Range(1, 20000)));
                        // PlayerPrefs.GetInt returns 0 for a missing key, so a chapter with no
                        // saved progress shows sprites[0].
                        Background.GetComponent<SpriteRenderer>().sprite = sprites[PlayerPrefs.GetInt("openlevelone")];
                        break;
                    }
                case 2:
                    {
                        FreeCellBehavior.Cells = 5;
                        FreeCellBehavior.Suits = 4;
                        FreeCellBehavior.Stacks = 11;
                        FreeCellBehavior.Instance.StartCoroutine(FreeCellBehavior.Instance.NewGame(Random.Range(1, 20000)));
                        Background.GetComponent<SpriteRenderer>().sprite = sprites[PlayerPrefs.GetInt("openleveltwo")];
                        break;
                    }
                case 3:
                    {
                        FreeCellBehavior.Cells = 5;
                        FreeCellBehavior.Suits = 4;
                        FreeCellBehavior.Stacks = 10;
                        FreeCellBehavior.Instance.StartCoroutine(FreeCellBehavior.Instance.NewGame(Random.Range(1, 20000)));
                        Background.GetComponent<SpriteRenderer>().sprite = sprites[PlayerPrefs.GetInt("openlevelthree")];
                        break;
                    }
                case 4:
                    {
                        FreeCellBehavior.Cells = 5;
                        FreeCellBehavior.Suits = 4;
                        FreeCellBehavior.Stacks = 9;
                        FreeCellBehavior.Instance.StartCoroutine(FreeCellBehavior.Instance.NewGame(Random.Range(1, 20000)));
                        Background.GetComponent<SpriteRenderer>().sprite = sprites[PlayerPrefs.GetInt("openlevelfour")];
                        break;
                    }
                case 5:
                    {
                        FreeCellBehavior.Cells = 4;
                        FreeCellBehavior.Suits = 4;
                        FreeCellBehavior.Stacks = 9;
                        FreeCellBehavior.Instance.StartCoroutine(FreeCellBehavior.Instance.NewGame(Random.Range(1, 20000)));
                        Background.GetComponent<SpriteRenderer>().sprite = sprites[PlayerPrefs.GetInt("openlevelfive")];
                        break;
                    }
                case 6:
                    {
                        FreeCellBehavior.Cells = 4;
                        FreeCellBehavior.Suits = 4;
                        FreeCellBehavior.Stacks = 8;
                        FreeCellBehavior.Instance.StartCoroutine(FreeCellBehavior.Instance.NewGame(Random.Range(1, 20000)));
                        Background.GetComponent<SpriteRenderer>().sprite = sprites[PlayerPrefs.GetInt("openlevelsix")];
                        break;
                    }
                case 7:
                    {
                        FreeCellBehavior.Cells = 4;
                        FreeCellBehavior.Suits = 4;
                        FreeCellBehavior.Stacks = 9;
                        FreeCellBehavior.Instance.StartCoroutine(FreeCellBehavior.Instance.NewGame(Random.Range(1, 20000)));
                        Background.GetComponent<SpriteRenderer>().sprite = sprites[PlayerPrefs.GetInt("openlevelseven")];
                        break;
                    }
                case 8:
                    {
                        FreeCellBehavior.Cells = 4;
                        FreeCellBehavior.Suits = 4;
                        FreeCellBehavior.Stacks = 8;
                        FreeCellBehavior.Instance.StartCoroutine(FreeCellBehavior.Instance.NewGame(Random.Range(1, 20000)));
                        Background.GetComponent<SpriteRenderer>().sprite = sprites[PlayerPrefs.GetInt("openleveleight")];
                        break;
                    }
            }
        }
        // Entering the slideshow after chapter 8 starts at frame 3. Setting level to 0 means no
        // case in the Awake switch or in NextGame matches afterwards.
        if (instance.level == 8 && endgame)
        {
            indexer = 3;
            background.sprite = sprite[indexer];
            instance.level = 0;
        }
        
    }
    /// <summary>
    /// Called when the player moves on after a win. For chapter 1 with a saved count of 3, the
    /// count becomes 4 and is saved, and scene 4 loads for a new deal. With a saved count of 4 it
    /// becomes 5, "openlevel" is set to 2, the menu music starts and scene 2 loads.
    /// </summary>
    public void NextGame()
    {
       
        // Stops the clock so the time shown stays fixed while the scene change is pending.
        play = false;
        audio.Play_FX_Menu(0);
        // Time.timeScale is global and survives a scene load, so it is reset here in case a pause
        // menu set it to 0.
        Time.timeScale = 1f;
        switch (instance.level)
        {

            case 1:
                {
                    instance.countLevelsOne++;
                    Background.GetComponent<SpriteRenderer>().sprite = sprites[instance.countLevelsOne];
                    PlayerPrefs.SetInt("openlevelone", instance.countLevelsOne);
                    PlayerPrefs.Save();

                    // Reads back the value just saved, so the counter matches what PlayerPrefs now
                    // holds.
                    instance.countLevelsOne = PlayerPrefs.GetInt("openlevelone");
                    // Chapter 1 needs 5 completed games; chapters 2 to 8 each need 10.
                    if (instance.countLevelsOne == 5)
                    {
                        audio._source_Music.clip = audio._level_Machine.Music_Clip_Menu[0];
                        audio._source_Music.Play();
                        instance.countOpenLevel = 2;
                        PlayerPrefs.SetInt("openlevel", instance.countOpenLevel);
                        PlayerPrefs.Save();
                        SceneManager.LoadScene(2);
                    }
                    else
                    {
                        SceneManager.LoadScene(4);
                    }
                    break;
                }
            case 2:
                {
                    instance.countLevelsTwo++;
                    Background.GetComponent<SpriteRenderer>().sprite = sprites[instance.countLevelsTwo];
                    PlayerPrefs.SetInt("openleveltwo", instance.countLevelsTwo);
                    PlayerPrefs.Save();
                    instance.countLevelsTwo = PlayerPrefs.GetInt("openleveltwo");
                    if (instance.countLevelsTwo == 10)
                    {
                        audio._source_Music.clip = audio._level_Machine.Music_Clip_Menu[0];
                        audio._source_Music.Play();
                        instance.countOpenLevel = 3;
                        PlayerPrefs.SetInt("openlevel", instance.countOpenLevel);
                        PlayerPrefs.Save();
                        SceneManager.LoadScene(2);
                    }
                    else
                    {
                        SceneManager.LoadScene(4);
                    }
                    break;
                }
            case 3:
                {
                    instance.countLevelsThree++;
                    Background.GetComponent<SpriteRenderer>().sprite = sprites[instance.countLevelsThree];
                    PlayerPrefs.SetInt("openlevelthree", instance.countLevelsThree);
                    PlayerPrefs.Save();
                    instance.countLevelsThree = PlayerPrefs.GetInt("openlevelthree");
                    if (instance.countLevelsThree == 10)
                    {
                        audio._source_Music.clip = audio._level_Machine.Music_Clip_Menu[0];
                        audio._source_Music.Play();
                        instance.countOpenLevel = 4;
                        PlayerPrefs.SetInt("openlevel", instance.countOpenLevel);
                        PlayerPrefs.Save();
                        SceneManager.LoadScene(2);
                    }
                    else
                    {
                        SceneManager.LoadScene(4);
                    }
                    break;
                }
            case 4:
                {
                    instance.countLevelsFour++;
                    Background.GetComponent<SpriteRenderer>().sprite = sprites[instance.countLevelsFour];
                    PlayerPrefs.SetInt("openlevelfour", instance.countLevelsFour);
                    PlayerPrefs.Save();
                    instance.countLevelsFour = PlayerPrefs.GetInt("openlevelfour");
                    if (instance.countLevelsFour == 10)
                    {
                        audio._source_Music.clip = audio._level_Machine.Music_Clip_Menu[0];
                        audio._source_Music.Play();
                        instance.countOpenLevel = 5;
                        PlayerPrefs.SetInt("openlevel", instance.countOpenLevel);
                        PlayerPrefs.Save();
                        SceneManager.LoadScene(2);
                    }
                    else
                    {
                        SceneManager.LoadScene(4);
                    }
                    break;
                }
            case 5:
                {
                    instance.countLevelsFive++;
                    Background.GetComponent<SpriteRenderer>().sprite = sprites[instance.countLevelsFive];
                    PlayerPrefs.SetInt("openlevelfive", instance.countLevelsFive);
                    PlayerPrefs.Save();
                    instance.countLevelsFive = PlayerPrefs.GetInt("openlevelfive");
                    if (instance.countLevelsFive == 10)
                    {
                        audio._source_Music.clip = audio._level_Machine.Music_Clip_Menu[0];
                        audio._source_Music.Play();
                        instance.countOpenLevel = 6;
                        PlayerPrefs.SetInt("openlevel", instance.countOpenLevel);
                        PlayerPrefs.Save();
                        SceneManager.LoadScene(2);
                    }
                    else
                    {
                        SceneManager.LoadScene(4);
                    }
                    break;
                }
            case 6:
                {
                    instance.countLevelsSix++;
                    Background.GetComponent<SpriteRenderer>().sprite = sprites[instance.countLevelsSix];
                    PlayerPrefs.SetInt("openlevelsix", instance.countLevelsSix);
                    PlayerPrefs.Save();
                    instance.countLevelsSix = PlayerPrefs.GetInt("openlevelsix");
                    if (instance.countLevelsSix == 10)
                    {
                        audio._source_Music.clip = audio._level_Machine.Music_Clip_Menu[0];
                        audio._source_Music.Play();
                        instance.countOpenLevel = 7;
                        PlayerPrefs.SetInt("openlevel", instance.countOpenLevel);
                        PlayerPrefs.Save();
                        SceneManager.LoadScene(2);
                    }
                    else
                    {
                        SceneManager.LoadScene(4);
                    }
                    break;
                }
            case 7:
                {
                    instance.countLevelsSeven++;
                    Background.GetComponent<SpriteRenderer>().sprite = sprites[instance.countLevelsSeven];
                    PlayerPrefs.SetInt("openlevelseven", instance.countLevelsSeven);
                    PlayerPrefs.Save();
                    instance.countLevelsSeven = PlayerPrefs.GetInt("openlevelseven");
                    if (instance.countLevelsSeven == 10)
                    {
                        audio._source_Music.clip = audio._level_Machine.Music_Clip_Menu[0];
                        audio._source_Music.Play();
                        instance.countOpenLevel = 8;
                        PlayerPrefs.SetInt("openlevel", instance.countOpenLevel);
                        PlayerPrefs.Save();
                        SceneManager.LoadScene(2);
                    }
                    else
                    {
                        SceneManager.LoadScene(4);
                    }
                    break;
                }
            case 8:
                {
                    // Unlike the other chapters, chapter 8 stores no "openlevel" value, and on
                    // reaching 10 it loads scene 3 instead of scene 2.
                    instance.countLevelsEight++;
                    Background.GetComponent<SpriteRenderer>().sprite = sprites[instance.countLevelsEight];
                    PlayerPrefs.SetInt("openleveleight", instance.countLevelsEight);
                    PlayerPrefs.Save();
                    instance.countLevelsEight = PlayerPrefs.GetInt("openleveleight");
                    if (instance.countLevelsEight == 10)
                    {
                        audio._source_Music.clip = audio._level_Machine.Music_Clip_Menu[0];
                        audio._source_Music.Play();
                        SceneManager.LoadScene(3);
                    }
                    else
                    {
                        SceneManager.LoadScene(4);
                    }
                    break;
                }
        }
        // SceneManager.LoadScene finishes its switch only after the current frame, so this line
        // still runs on the current object and clears the counter.
        moveCount = 0;

    }

    private void OnEnable()
    {
        // Both events are reached through their type names, so they are static. Subscribing here
        // and unsubscribing in OnDisable keeps handlers of a destroyed object from being called
        // after a scene change.
        FreeCellBehavior.winner += OpenWin;
        Card.action += CountMove;
    }
    private void OnDisable()
    {
        FreeCellBehavior.winner -= OpenWin;
        Card.action -= CountMove;
    }
    /// <summary>
    /// Raised by Card.action on each card move; the label shows the running total.
    /// </summary>
    private void CountMove()
    {
        moveCount++;
        text.text = moveCount.ToString();
    }
    /// <summary>
    /// Shows the help panel without pausing; only the first NextImage() press sets timeScale to 0.
    /// </summary>
    public void Help()
    {
        audio.Play_FX_Menu(0);
        foreach (var item in menu)
        {
            item.SetActive(false);
        }
        menu[4].SetActive(true);
    }
    /// <summary>
    /// The first press pauses the game, shows the help panel and switches to img[1]. The second
    /// press restores img[0], shows menu[5], resumes at timeScale 1 and resets imag to 0, so the
    /// next press starts the cycle again.
    /// </summary>
    public void NextImage()
    {
        audio.Play_FX_Menu(0);
        imag++;
        if (imag == 1)
        {
            Time.timeScale = 0.0f;
            foreach (var item in menu)
            {
                item.SetActive(false);
            }
            menu[4].SetActive(true);

            img[1].SetActive(true);
            img[0].SetActive(false);
        }
        else if (imag == 2)
        {
            img[1].SetActive(false);
            img[0].SetActive(true);
            foreach (var item in menu)
            {
                item.SetActive(false);
            }
            menu[5].SetActive(true);
            Time.timeScale = 1f;
            imag = 0;
        }
    }



    /// <summary>
    /// Subscribed to FreeCellBehavior.winner. It stops the clock at once and leaves the win panel
    /// to the End coroutine.
    /// </summary>
    public void OpenWin()
    {
        play = false;
        audio.Play_FX_Menu(0);
        StartCoroutine(End());
    }



    private IEnumerator End()
    {
        // WaitForSeconds counts scaled time, so this delay finishes only while timeScale is above
        // zero.
        yield return new WaitForSeconds(1.5f);

        // Needs an AudioSource on this same GameObject; GetComponent returns null otherwise, and
        // Play would then throw.
        gameObject.GetComponent<AudioSource>().Play();
        foreach (var item in menu)
        {
            item.SetActive(false);
        }
        menu[2].SetActive(true);
    }

    /// <summary>
    /// Deals a new game in the same chapter by reloading scene 4; no progress count changes.
    /// </summary>
    public void RestartGame()
    {
        audio.Play_FX_Menu(0);
        Time.timeScale = 1f;
        SceneManager.LoadScene(4);
    }

    /// <summary>
    /// Pauses the game by setting timeScale to 0 and shows the settings panel; ResumeGame undoes
    /// both.
    /// </summary>
    public void Settings()
    {
        audio.Play_FX_Menu(0);
        Time.timeScale = 0f;
        foreach (var item in menu)
        {
            item.SetActive(false);
        }
        menu[1].SetActive(true);
    }

    /// <summary>
    /// Passes true to Audio_Setting.Button_Setting along with the click sound.
    /// </summary>
    public void Options()
    {
        audio.Play_FX_Menu(0);
        audio.Button_Setting(true);
    }

    /// <summary>
    /// Does anything only in endgame mode, and adds index to indexer as given. Starting at 3 and
    /// adding 1 each time shows frames 4, 5 and 6, and the step to 7 returns to the chapters scene.
    /// Stepping back from 3 to 2 and then forward to 3 starts a new game in scene 4.
    /// </summary>
    public void NextImage(int index)
    {
        if (endgame)
        {
            audio.Play_FX_Menu(0);
            indexer += index;

            if (indexer == 3)
            {
              
                StartCoroutine(InGame());

            }
            else if(indexer == 7)
            {

                StartCoroutine(ExitToChapters());
            }
            else
            {

                // Every value other than 3 and 7 indexes sprite directly, so indexer must stay
                // within the array's bounds.
                background.sprite = sprite[indexer];
            }

        }

    }
    /// <summary>
    /// Passes the undo to FreeCellBehavior.Instance; the move counter is not lowered.
    /// </summary>
    public void Undo()
    {
        audio.Play_FX_Menu(0);
        FreeCellBehavior.Instance.Undo();
    }


    /// <summary>
    /// Resetting timeScale before starting the coroutine lets its 1.5-second wait finish even when
    /// this is called from a paused panel.
    /// </summary>
    public void Menu()
    {
        audio.Play_FX_Menu(0);
        Time.timeScale = 1f;
        StartCoroutine(ExitToMainMenu());
    }

    /// <summary>
    /// Restores normal speed and shows panel 5, which is the same panel the second help press
    /// returns to.
    /// </summary>
    public void ResumeGame()
    {
        audio.Play_FX_Menu(0);
        Time.timeScale = 1f;
        foreach (var item in menu)
        {
            item.SetActive(false);
        }
        menu[5].SetActive(true);
    }

    public void ExitGame()
    {
        // Application.Quit closes a built player and does nothing inside the Unity editor.
        Application.Quit();
        
    }


    void Update()
    {
        // Time.deltaTime is scaled, so the clock also stops while a panel has set timeScale to 0,
        // not only when play is false.
        if (play)
        {
            timer += Time.deltaTime;
            // The seconds are truncated before formatting: whole minutes and two-digit seconds,
            // so 65 seconds shows as "1:05".
            System.TimeSpan t = System.TimeSpan.FromSeconds((int)timer);
            timeeer.text = ((int)t.TotalMinutes).ToString() + ":" + t.Seconds.ToString("00");
        }
        
    }
}
