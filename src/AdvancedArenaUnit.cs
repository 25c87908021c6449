/*
 * Shows one arena team. The leader is spawned as a model under Spine_Parent and the other heroes
 * fill four AdvancedArenaMember slots named Members/0 to Members/3. Init stores the team index
 * that the parameterless Draw uses to fetch the team from GameData._advancedArenaData. Each Draw
 * destroys the previous leader model before spawning a new one, and Uninit tears down the members
 * and the model.
 */
using UnityEngine;

public class AdvancedArenaUnit
{
    private Transform trsf_unit;
    private Transform trsf_spineParent;
    private GameObject go_hero;
    private GameObject go_members;
    private AdvancedArenaMember[] members;
    /// <summary>
    /// This stays -1 until Init runs, and Draw() passes it to GetTeam.
    /// </summary>
    int index = -1;

    public AdvancedArenaUnit()
	{
		;
	}

    public void Init(int _index, Transform unit)
    {
        index = _index;

        if (unit != null)
		{
			trsf_unit = unit;
            trsf_unit.gameObject.SetActive(true);

            trsf_spineParent = trsf_unit.Find("Spine_Parent");
            trsf_spineParent.gameObject.SetActive(true);

            go_members = trsf_unit.Find("Members").gameObject;

            // There are four member slots, so a team fits one leader plus up to four other heroes.
            members = new AdvancedArenaMember[4];
            for (int i = 0; i < members.Length; ++i)
            {
                string attrName = string.Format("Members/{0}", i);

                members[i] = new AdvancedArenaMember();
                members[i].Init(trsf_unit.Find(attrName));
            }

		}
		else
		{
			Util.Assert(false, "AdvancedArenaUnit.cs/Init()/unit ? null");
		}
    }

	public void Uninit()
	{
        if (members != null)
        {
            for (int i = 0; i < members.Length; ++i)
            {
                members[i].Uninit();
            }
        }

        members = null;

        if (go_hero != null)
        {
            GameObject.Destroy(go_hero);
        }
        go_hero = null;
        go_members = null;
        trsf_spineParent = null;
        trsf_unit = null;
	}

    public void Draw()
    {
        TeamData.Team team = GameData._advancedArenaData.GetTeam(index);

        Draw(team);
    }

    public void Draw(TeamData.Team team)
    {
        if (go_hero != null)
        {
            GameObject.Destroy(go_hero);
        }

        if (team._dpHeroList.Count > 0)
        {
            // The leader is found by _leaderHeroId, and the loop skips it, so count indexes only
            // the non-leader heroes.
            TeamData.Team.DpHero leader_dpHero = team.GetDpHero(team._leaderHeroId);
            go_hero = Pj1._gameMgr.PopHeroModel(trsf_spineParent.gameObject, leader_dpHero._code.ToString(), leader_dpHero._clothesIndex, false);

            int count = 0;
            for (int i = 0; i < team._dpHeroList.Count; ++i)
            {
                if (team._dpHeroList[i]._id != leader_dpHero._id)
                {
                    members[count].Draw(team._dpHeroList[i]._code, team._dpHeroList[i]._clothesIndex);
                    count++;
                }
            }

            // Clears the slots left over after the non-leader heroes. For example, with 3 heroes,
            // slots 0 and 1 are filled and i runs from 2 to 3, so slots 2 and 3 get Draw(0, 0).
            // With 5 heroes the condition fails because all four slots are in use.
            if (members.Length >= team._dpHeroList.Count)
            {
                for (int i = team._dpHeroList.Count - 1; i < members.Length; ++i)
                {
                    members[i].Draw(0, 0);
                }
            }

        }
        else
        {
            // For an empty team all four slots are drawn with code 0, and the member group is
            // hidden below.
            for (int i = 0; i < members.Length; ++i)
            {
                members[i].Draw(0, 0);
            }
        }

        go_members.SetActive(team._dpHeroList.Count > 0);
    }
}
