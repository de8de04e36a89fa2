/*
 * Starts the Steam client with the configured app id, logs the player name, unlocks achievements
 * by index into a list of names, and shuts the client down on quit.
 */
using Steamworks;
using Steamworks.Data;
using UnityEngine;

public class SteamIntegration : MonoBehaviour
{

    [SerializeField] private uint _steamID;
    [SerializeField] private string[] _achievements;

    void Update()
    {
        
    }

    public void Init()
    {
        // A failed init is only logged, so the game keeps running without Steam.
        try
        {
            SteamClient.Init(_steamID, true);
            PrintYourName();
        }
        catch(System.Exception e)
        {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// id indexes _achievements and must be in range.
    /// </summary>
    public void GiveAchievement(int id)
    {
        Achievement achievement = new Achievement(_achievements[id]);
        achievement.Trigger(true);
        Debug.Log("Achievement " + _achievements[id] + " unlocked!"); 
    }

    private void PrintYourName()
    {
        Debug.Log("Player name: " + SteamClient.Name);
    }

    private void OnApplicationQuit()
    {
        SteamClient.Shutdown();
    }
}
