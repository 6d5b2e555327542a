using UnityEngine;

/// <summary>
/// The player's progress: the chapter being played, the chapters open and the wins of each
/// chapter, which start from the saved prefs.
/// </summary>
public class SaveData
{
    public static SaveData instance = new SaveData();

    /// <summary>
    /// The chapter being played, set by the chapter screen.
    /// </summary>
    public int level;
    public int countOpenLevel = PlayerPrefs.GetInt("openlevel");
    public int countLevelsOne = PlayerPrefs.GetInt("openlevelone");
    public int countLevelsTwo = PlayerPrefs.GetInt("openleveltwo");
    public int countLevelsThree = PlayerPrefs.GetInt("openlevelthree");
    public int countLevelsFour = PlayerPrefs.GetInt("openlevelfour");
    public int countLevelsFive = PlayerPrefs.GetInt("openlevelfive");
    public int countLevelsSix = PlayerPrefs.GetInt("openlevelsix");
    public int countLevelsSeven = PlayerPrefs.GetInt("openlevelseven");
    public int countLevelsEight = PlayerPrefs.GetInt("openleveleight");
}
