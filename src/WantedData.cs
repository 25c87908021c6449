/*
 * Holds the wanted-mode raid records, keyed by episode and level. Three single-raid slots keep the
 * raid that appeared, the one set as disappearing after a win, and the last one played. It also
 * builds an enemy team model from a resource path and labels it with a name picked by episode and
 * type. A second name lookup reads a raid's display name from the db_wanted table.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaidInfo {
    public int Ep {get;set;}
    public int Lv {get;set;}
    public int Type { get; set; }
    public double date;
}

public class WantedData {
    private Dictionary<string, RaidInfo> _raidData = new Dictionary<string, RaidInfo>();

    private RaidInfo _appearRaid;
    private RaidInfo _disappearRaid;
    private RaidInfo _lastPlayRaid;

    private int cost = 5;
    public int Cost {
        set {
            cost = value;
        }
        get {
            return cost;
        }
    }
    //------------------------------------------------------------------------
    public void AddRaid(int episode, int level, int type, double date) {
        string key = GetKey(episode, level);
        RaidInfo raid = new RaidInfo();
        raid.Ep = episode;
        raid.Lv = level;
        raid.Type = type;
        raid.date = date;
        // A record with the same key is replaced, not duplicated.
        _raidData[key] = raid;
    }
    /// <summary>
    /// Stores the given object itself. With isAppear it also becomes the appear raid; otherwise the
    /// appear slot keeps its value.
    /// </summary>
    public void AddRaid(RaidInfo raid, bool isAppear = false) {
        string key = GetKey(raid.Ep, raid.Lv);

        _raidData[key] = raid;
        if(isAppear == true) {
            _appearRaid = raid;
        }
    }

    /// <summary>
    /// Removing a key that is absent trips Util.Assert.
    /// </summary>
    public void DelRaid(int episode, int level) {
        string key = GetKey(episode, level);
        if(_raidData.ContainsKey(key) == true) {
            _raidData.Remove(key);
        }
        else {
            Util.Assert(false);
        }
    }
    //---------------------------
    public RaidInfo GetRaid(int episode, int level) {
        string key = GetKey(episode, level);
        if(_raidData.ContainsKey(key) == true) {
            return _raidData[key];
        }
        else {
            return null;
        }
    }
    //--------------------------------
    public void DelAppearRaid() {
        _appearRaid = null;
    }
    public RaidInfo GetAppearRaid() {
        return _appearRaid;
    }
    public void SetDisappearRaid(RaidInfo raid) {
        _disappearRaid = raid;
    }
    public void DelDisappearRaid() {
        _disappearRaid = null;
    }
    public RaidInfo GetDisappearRaid() {
        return _disappearRaid;
    }
    public void SetLastPlayRaid(RaidInfo raid) {
        _lastPlayRaid = raid;
    }
    public RaidInfo GetLastPlayRaid() {
        return _lastPlayRaid;
    }
    //-----------------------------
    public Dictionary<string, RaidInfo> GetRaidData() {
        return _raidData;
    }
    /// <summary>
    /// Episode and level are joined with no separator, e.g. episode 3, level 2 gives "32".
    /// </summary>
    private string GetKey(int ep, int lv) {
        string key = string.Format("{0}{1}", ep, lv);
        return key;
    }

    public GameObject CreateWantedTeam(GameObject parent, int episode, int type) {
        GameObject obj = null;
        string name = string.Empty;

        // For episode 2, type 3 the prefab path is Wanted/Wanted_2_3. The model goes under
        // parent's Enemy child, one layer above parent.
        string path = string.Format("Wanted/Wanted_{0}_{1}", episode, type);
        obj = Util.AddChild(parent.transform.Find("Enemy").gameObject, ResourcesBundle.Load(path) as GameObject);
        NGUITools.SetLayer(obj, parent.layer + 1);

        // The same episode_type pair picks a fixed name for episodes 1 to 4 and types 1 to 3; any
        // other pair leaves the name empty.
        string key = string.Format("{0}_{1}", episode, type);
        switch(key) {
            case "1_1":
                name = "아틸라";
                break;
            case "1_2":
                name = "스파르타쿠스";
                break;
            case "1_3":
                name = "판토노스";
                break;
            case "2_1":
                name = "지크프리트";
                break;
            case "2_2":
                name = "로렐라이";
                break;
            case "2_3":
                name = "케르베로스";
                break;
            case "3_1":
                name = "리처드";
                break;
            case "3_2":
                name = "레오니다스";
                break;
            case "3_3":
                name = "히드라";
                break;
            case "4_1":
                name = "드라큐라";
                break;
            case "4_2":
                name = "잔다르크";
                break;
            case "4_3":
                name = "크라켄";
                break;
        }

        // parent must have a Label_LastBoss_Name child, which shows the chosen name.
        parent.transform.Find("Label_LastBoss_Name").GetComponent<UILabel>().text = name;
        return obj;

    }

    /// <summary>
    /// Unlike CreateWantedTeam, this name comes from the text column of db_wanted, keyed by
    /// episode, level and type together.
    /// </summary>
    public string GetWantedName(int episode, int level, int type) {
        string name = string.Empty;

        string key = TableData.MakeKey(episode.ToString(), level.ToString(), type.ToString());
        name = TableData.GetStr("db_wanted", key, "text");

        return name;
    }
}
