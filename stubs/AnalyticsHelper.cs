// Stands in for the analytics service: each event is printed with its values instead of being sent.
using UnityEngine;

public static class AnalyticsHelper
{
    public static void LevelStart(int level)
    {
        Debug.Log("Analytics LevelStart level=" + level);
    }

    public static void LevelComplete(int level, int lives, int gold)
    {
        Debug.Log("Analytics LevelComplete level=" + level + " lives=" + lives + " gold=" + gold);
    }

    public static void LevelFail(int level, int wave, int lives)
    {
        Debug.Log("Analytics LevelFail level=" + level + " wave=" + wave + " lives=" + lives);
    }

    public static void ShareClicked(int levelFinished)
    {
        Debug.Log("Analytics ShareClicked levelFinished=" + levelFinished);
    }

    public static void RateUsClicked(int levelFinished)
    {
        Debug.Log("Analytics RateUsClicked levelFinished=" + levelFinished);
    }

    public static void VKButtonClicked()
    {
        Debug.Log("Analytics VKButtonClicked");
    }

    public static void InstagramButtonClicked()
    {
        Debug.Log("Analytics InstagramButtonClicked");
    }

    public static void DeveloperCommunityScreenDone(bool joined)
    {
        Debug.Log("Analytics DeveloperCommunityScreenDone joined=" + joined);
    }
}
