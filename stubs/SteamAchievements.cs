// Stand-in for the store's achievement service, not rebuilt: it logs the unlock.
using UnityEngine;

public static class SteamAchievements
{
    public static void UnlockAchievement(string id)
    {
        Debug.Log("SteamAchievements: unlocked " + id);
    }
}
