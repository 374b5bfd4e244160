/*
 * Holds seven values for one menu level selection; the constructor copies its arguments in order,
 * with key going to levelUnlock and towntounlock to townUnlock.
 */
using UnityEngine;

public class MenuLevelData
{
    public int DistrictSelect;
    public int TownPlayed;
    public string LevelPlayingKey;
    public string leveltarget;
    public string levelName;
    public string levelUnlock;
    public string townUnlock;

    public MenuLevelData(int districtselect, int townplay, string lvlkey, string leveltar, string levelname, string key, string towntounlock) {
        this.DistrictSelect = districtselect;
        this.TownPlayed = townplay;
        this.LevelPlayingKey = lvlkey;
        this.leveltarget = leveltar;
        this.levelName = levelname;
        this.levelUnlock = key;
        this.townUnlock = towntounlock;
    }
}
