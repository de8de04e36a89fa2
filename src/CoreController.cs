/*
 * Keeps one controller alive across scenes; it owns level progress and the sound setting, stored
 * in PlayerPrefs under "Level" and "Sound". The level number doubles as the scene build index,
 * with scene 0 as the main menu, so StartNewGame, ContinueGame and LevelComplete all load scenes
 * by that number.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Steamworks;

public class CoreController : MonoBehaviour
{
    public static CoreController Instance;
    [SerializeField] private int currentLevel = 1;
    [SerializeField] private int[] _levels;

    [Header("Preferences")]
    public float SoundValue = 1;

    public SteamIntegration SteamIntegration;
    public int CurrentLevel { get { return currentLevel; } }

    #region Progress
    private void Awake()
    {
        // A duplicate from a reloaded scene destroys itself before Steam is initialised again or
        // the saved state is reloaded.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;

        SteamIntegration.Init();

        DontDestroyOnLoad(gameObject);

        Load();
    }

    public void StartNewGame()
    {
        currentLevel = 1;
        SceneManager.LoadScene(1);
        Save();
    }

    public void ContinueGame()
    {
        SceneManager.LoadScene(currentLevel);
    }

    public void LevelComplete()
    {
        // Advances only while currentLevel is below the length of _levels. For example, with 3
        // entries levels 1 and 2 advance, and finishing level 3 returns to the menu.
        if (currentLevel <= _levels.Length - 1)
        {
            currentLevel++;
            Save();
            ContinueGame();
        }
        else
        {
            ToMainMenu();
        }
    }

    public void Save()
    {
        PlayerPrefs.SetInt("Level", currentLevel);
        PlayerPrefs.SetFloat("Sound", SoundValue);
        Debug.Log("SAVED!");
    }

    public void SaveSound()
    {
        PlayerPrefs.SetFloat("Sound", SoundValue);
    }

    public void ToMainMenu()
    {
        SceneManager.LoadScene(0);
    }

    public bool SaveDataExist()
    {
        // Only Save writes this key, so it exists once a game has been started or a level has been
        // completed.
        if (PlayerPrefs.HasKey("Level"))
            return true;
        else
            return false;
    }

    public void Load()
    {
        // Without a saved level, play starts at 1. Without a saved sound value, the inspector
        // value is kept.
        if (PlayerPrefs.HasKey("Level"))
            currentLevel = PlayerPrefs.GetInt("Level");
        else
            currentLevel = 1;

        if (PlayerPrefs.HasKey("Sound"))
        {
            SoundValue = PlayerPrefs.GetFloat("Sound");
        }

        Debug.Log(PlayerPrefs.GetFloat("Sound"));
        Debug.Log("LOADED LEVEL: " + currentLevel);
    }
    #endregion
}
