using UnityEngine;

public class AchievementsSystem : MonoBehaviour
{
	public static void SendStat(Achievement achievement, int value = 1, bool incremental = false)
	{
		#if XBOXONE
		if (value == 1) //cant increment xbox stats
		SendStatXbox(achievement, value, incremental);
		#elif STEAM
		SendStatStandalone(achievement,value, incremental);
		#endif
	}

	public enum Achievement
	{
		TOKYO_DONE,				//tokyo done
		PARIS_DONE, 			//paris done
		MIAMI_DONE,				//miami done
		REYKJAVIK_DONE,
		ANARLAND_DONE,
		ELIMINATE_COPS,
		WAKEUP_RIOTERS,
		UNLOCK_ALL_HEADS,		//all heads
		UNLOCK_BUTTERFLY,		//butterfly unlocked
		UNLOCK_CLOTH,			//cloth unlocked
		BREAK_MOON,
		UNLOCK_CAPAS,
		ONE_RIOTER,
		BREAK_SANDCASTLE,
		ICE_DEAD,
		ONE_HEAD,
		REVEAL_MONKEY,
		FINISH_FIRST_LEVEL,
		LASER,
		PROPS_BOUNCE,
		BACKUP_DESTROY,
		TRIPLE_S,
		MINES_COPS,
		LOVE_COPS,
		BASKET
	}

	//send any normal stat in Steam's format
	public static void SendStatStandalone(Achievement achievement,int value, bool incremental = false)
	{
		if (incremental)
		{
			int curStat = 0;
			Steamworks.SteamUserStats.GetStat ("STATS_" +achievement.ToString(), out curStat);
			Steamworks.SteamUserStats.SetStat ("STATS_" +achievement.ToString(), curStat + value);
		}
		else Steamworks.SteamUserStats.SetStat ("STATS_" +achievement.ToString(), value);
		
		Steamworks.SteamUserStats.StoreStats();
		Steamworks.SteamAPI.RunCallbacks();
	}

    public static void ResetStats()
    {
        Steamworks.SteamUserStats.ResetAllStats(true);
        Steamworks.SteamUserStats.RequestCurrentStats();
        Steamworks.SteamUserStats.StoreStats();
    }

    public static void GetStats()
    {
        int i = -1;
        Steamworks.SteamUserStats.GetStat("STATS_ELIMINATE_COPS", out i);
        Debug.Log("totalEliminated:" + i);
    }

	public static void SendStatXbox(Achievement achievement, int value, bool incremental = false)
	{

	}
}
