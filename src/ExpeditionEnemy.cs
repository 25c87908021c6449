/*
 * Extends a drafted hero entry with an enemy's current HP, MP and SP, its maximum HP, and a
 * string-keyed table of final stat bonuses.
 */
using System.Collections.Generic;

public class ExpeditionEnemy : TeamData.Team.DpHero {
    private int sp;
    /// <summary>
    /// As in ExpeditionData.HeroDefaultData, HP starts at -1 and MP at 100 until set.
    /// </summary>
    private int hp = -1;
    private int mp = 100;

    private Dictionary<string, int> finalStats = new Dictionary<string, int>();

    public ExpeditionEnemy()
    {
    }

    public int HpMax { get; set; }
    public int Hp {
        get { return hp;    }
        set { hp = value;   }
    }

    public int Mp {
        get { return mp;    }
        set { mp = value;   }
    }

    public int Sp {
        get { return sp;    }
        set { sp = value;   }
    }

    public void SetFinalStatsBonus(string key, int value)
    {
        // Assigning through the indexer adds or overwrites, so setting the same key twice keeps
        // the last value.
        finalStats[key] = value;
    }

    public int GetFinalStatsBonus(string key)
    {
        if (!finalStats.ContainsKey(key)) {
            Util.Assert(false, "Not found expeditionEnemy finalstats key");
        }

        return finalStats[key];
    }

    public Dictionary<string, int> GetBonusDic()
    {
        // Returns the live dictionary, not a copy.
        return finalStats;
    }
}
