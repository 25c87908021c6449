/*
 * Builds the XML requests for the advanced arena server calls and applies their responses to
 * GameData._advancedArenaData. Each class pairs a MakeInput with a ProcessOutput. MakeInput writes
 * the common header through Common.WriteInputHeader and, where needed, one child element.
 * ProcessOutput asserts the response type, reads the text of the result element and branches on
 * it. On success the store is cleared or updated, battle documents are passed to the battle page,
 * and a matching game event is raised last. A calculate_season result sets the season flag, and
 * any other code becomes a developer error popup.
 */
using System;
using System.Xml;
using UnityEngine;

namespace Protocol {
  public class AdvancedArenaBattle
  {
    /// <summary>
    /// The default record_id of "0" means a normal battle and writes revenge="0". Any other id, for
    /// example "57", writes revenge="1" and record_id="57".
    /// </summary>
    public static XmlDocument MakeInput(string record_id = "0")
    {
      XmlDocument doc = new XmlDocument();
      // The header node returned here becomes the parent of the request's own element.
      XmlNode node = Common.WriteInputHeader(doc, "adv_pvp_battle_input", true, true);

      XmlElement element = node.AppendChild(doc.CreateElement("adv_pvp_battle")) as XmlElement;
      element.SetAttribute("revenge", (record_id == "0" ? "0" : "1"));
      element.SetAttribute("record_id", record_id);

      return doc;
    }

    public static void ProcessOutput(XmlDocument outputDoc)
    {
      XmlNode root = outputDoc.DocumentElement;

      // The type attribute must name the matching output. If the attribute is missing, the .Value
      // access throws before the assert runs.
      Util.Assert(root.Attributes.GetNamedItem("type").Value == "adv_pvp_battle_output");

      // The result code is the text of the first child of the result element.
      string resultCode = root["result"].FirstChild.Value;

      if (resultCode == "success")
      {
        // Looks up a direct child of the root named adv_pvp_battle. Both season attributes must be
        // present and numeric, or the read throws.
        XmlNode node = root.SelectSingleNode("adv_pvp_battle");
        long cur_season_end = Convert.ToInt64(node.Attributes["cur_season_end"].Value);
        long next_season_start = Convert.ToInt64(node.Attributes["next_season_start"].Value);

        GameData._advancedArenaData.SeasonEndTime = cur_season_end;
        GameData._advancedArenaData.NextSeasonStartTime = next_season_start;
        // Statistics are cleared first, and SetBattleOutputData then refills them from the
        // adv_pvp_battle part of the response.
        GameData._advancedArenaData.ClearStatistics();

        GameData._advancedArenaData.SetBattleOutputData(root, "adv_pvp_battle");

        // The as cast yields null when the entry is not an AdvancedArenaBattlePage. In that case
        // no page receives the document, but the event is still raised.
        AdvancedArenaBattlePage battlePage = Pj1._gameMgr._stageMgr._curStage._pageTable["AdvancedArenaBattlePage"] as AdvancedArenaBattlePage;

        if (battlePage != null)
        {
          battlePage.SetBattleDoc(outputDoc, BattlePlayer.BattleType.AdvPvPBattle);
        }

        // Raised after every data update, so handlers read the new season times and battle data.
        Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.AdvPvPBattleOutput, outputDoc);
      }
      else if (resultCode == "calculate_season")
      {
        // During season calculation the client goes back to the PvP lobby instead of showing an
        // error.
        GameData._advancedArenaData.CalculatingSeason = true;
        Pj1._gameMgr._stageMgr._curStage._curPage.SetNextPage("PvPLobbyPage");
      }
      else
      {
        // Known failure codes get a fixed developer message, and any other code is reported with
        // the raw code appended.
        string msg = string.Empty;
        switch (resultCode)
        {
          case "invalid":
            msg = "invalid : 비정상 입력값";
            break;
          case "token_failed":
            msg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
            break;
          case "database error":
            msg = "database error = 데이터베이스 관련 에러";
            break;
          default:
            msg = "Unkonwn Result Code. " + resultCode;
            break;
        }

        CommonUi.SetDevErrorPopup(msg);
      }
    }
  }

  public class AdvancedArenaCheck
  {
    public static XmlDocument MakeInput()
    {
      XmlDocument doc = new XmlDocument();
      // The check request carries only the common header.
      Common.WriteInputHeader(doc, "adv_pvp_check_input", true, true);

      return doc;
    }

    public static void ProcessOutput(XmlDocument outputDoc)
    {
      XmlNode root = outputDoc.DocumentElement;

      Util.Assert(root.Attributes.GetNamedItem("type").Value == "adv_pvp_check_output");

      string resultCode = root["result"].FirstChild.Value;

      if (resultCode == "success")
      {
        // Success clears the season flag that a calculate_season result from any of these calls
        // may have set.
        GameData._advancedArenaData.CalculatingSeason = false;
        Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.AdvPvPCheckOutput, outputDoc);
      }
      else if (resultCode == "calculate_season")
      {
        GameData._advancedArenaData.CalculatingSeason = true;
        // Unlike the other calls, calculate_season here raises the same event as success and does
        // not change page, so handlers tell the two apart by reading CalculatingSeason.
        Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.AdvPvPCheckOutput, outputDoc);
      }
      else
      {
        string msg = string.Empty;
        switch (resultCode)
        {
          case "invalid":
            msg = "invalid : 비정상 입력값";
            break;
          case "token_failed":
            msg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
            break;
          case "database error":
            msg = "database error = 데이터베이스 관련 에러";
            break;
          default:
            msg = "Unkonwn Result Code. " + resultCode;
            break;
        }

        CommonUi.SetDevErrorPopup(msg);
      }
    }
  }

  public class AdvancedArenaInfo
  {
    public static XmlDocument MakeInput()
    {
      XmlDocument doc = new XmlDocument();
      Common.WriteInputHeader(doc, "adv_pvp_info_input", true, true);

      return doc;
    }

    public static void ProcessOutput(XmlDocument outputDoc)
    {
      XmlNode root = outputDoc.DocumentElement;

      Util.Assert(root.Attributes.GetNamedItem("type").Value == "adv_pvp_info_output");

      string resultCode = root["result"].FirstChild.Value;

      if (resultCode == "success")
      {
        // The whole arena store is cleared before it is refilled from this response.
        GameData._advancedArenaData.Clear();

        XmlNode node = root["adv_pvp_info"];

        // Every attribute read here must exist. A missing one makes the indexer return null so the
        // .Value access throws, and non-numeric text makes Convert throw.
        int league = Convert.ToInt32(node.Attributes["league"].Value);
        int rank = Convert.ToInt32(node.Attributes["rank"].Value);
        int pvp_score = Convert.ToInt32(node.Attributes["pvp_score"].Value);
        int max_pvp_score = Convert.ToInt32(node.Attributes["max_pvp_score"].Value);
        int win = Convert.ToInt32(node.Attributes["win"].Value);
        int lose = Convert.ToInt32(node.Attributes["lose"].Value);
        int revenge = Convert.ToInt32(node.Attributes["revenge"].Value);
        long cur_season_end = Convert.ToInt64(node.Attributes["cur_season_end"].Value);
        long next_season_start = Convert.ToInt64(node.Attributes["next_season_start"].Value);
        long play_battle_time = Convert.ToInt64(node.Attributes["last_battle_datetime"].Value);


        // The numeric league becomes a Tier by a direct enum cast.
        GameData._advancedArenaData.MyTier = (AdvancedArenaData.Tier)league;
        GameData._advancedArenaData.Rank = rank;
        GameData._advancedArenaData.Point = pvp_score;
        GameData._advancedArenaData.BestPoint = max_pvp_score;

        GameData._advancedArenaData.Win = win;
        GameData._advancedArenaData.Lose = lose;
        GameData._advancedArenaData.Revenge = revenge;

        GameData._advancedArenaData.SeasonEndTime = cur_season_end;
        GameData._advancedArenaData.NextSeasonStartTime = next_season_start;
        // last_battle_datetime is stored as NextPlayTime.
        GameData._advancedArenaData.NextPlayTime = play_battle_time;

        XmlNodeList teamNodeList = node.SelectNodes("adv_pvp_teams/adv_pvp_team");
        foreach (XmlNode teamNode in teamNodeList)
        {
          TeamData.Team team = new TeamData.Team();

          team._id = Convert.ToUInt32(teamNode.Attributes["id"].Value);
          team._leaderHeroId = Convert.ToUInt32(teamNode.Attributes["leader_hero_id"].Value);

          XmlNodeList heroNodeList = teamNode.SelectNodes("hero");
          foreach (XmlNode heroNode in heroNodeList)
          {
            TeamData.Team.DpHero dpHero = new TeamData.Team.DpHero();

            dpHero._id = Convert.ToUInt32(heroNode.Attributes["id"].Value);
            dpHero._pos = new BtPos();
            dpHero._pos._x = Convert.ToInt32(heroNode.Attributes["x"].Value);
            dpHero._pos._y = Convert.ToInt32(heroNode.Attributes["y"].Value);

            // Only id and position come from the response. Code and clothes index come from the
            // local hero data, so GameData._heroData must already hold each listed hero.
            HeroData.Hero heroData = GameData._heroData.GetHeroData(dpHero._id);
            dpHero._code = heroData._code;
            dpHero._clothesIndex = heroData._clothesIndex;

            team.AddDpHero(dpHero);
          }

          // Team ids are 1-based in the response and stored at a zero-based index, so id 1 goes to
          // slot 0 and id 3 goes to slot 2.
          GameData._advancedArenaData.AddTeam((int)(team._id - 1), team);
        }

        // The record list is emptied before it is rebuilt from the records/record entries.
        GameData._advancedArenaData.ClearRecord();

        XmlNodeList recordNodeList = node.SelectNodes("records/record");
        foreach (XmlNode recordNode in recordNodeList)
        {
          string rec_id = recordNode.Attributes["id"].Value;
          string battle_id = recordNode.Attributes["battle_id"].Value;
          long rec_battle_time = Convert.ToInt64(recordNode.Attributes["datetime"].Value);
          // The record's type attribute is the battle result, which is later cast to the Result
          // enum.
          int battle_result = Convert.ToInt32(recordNode.Attributes["type"].Value);
          int old_pvp_score = Convert.ToInt32(recordNode.Attributes["old_pvp_score"].Value);
          int old_max_pvp_score = Convert.ToInt32(recordNode.Attributes["old_max_pvp_score"].Value);
          // These flags are true only for the exact text "1", and any other value reads as false.
          bool isDirect = (recordNode.Attributes["is_direct"].Value == "1");
          // A record matches the current battle version only when HtCore.GetVersion() converted to
          // a string equals the battle_version text exactly.
          bool sameBattleVersion = (HtCore.GetVersion().ToString() == recordNode.Attributes["battle_version"].Value);
          bool possibleToRevenge = (recordNode.Attributes["possible_to_revenge"].Value == "1");
          // The record's own league and level describe the local player, and the opponent child
          // holds the other side's values.
          int myTier = Convert.ToInt32(recordNode.Attributes["league"].Value);
          int myLevel = Convert.ToInt32(recordNode.Attributes["level"].Value);

          XmlNode opponentRecordNode = recordNode["opponent"];
          string user_id = opponentRecordNode.Attributes["user_id"].Value;
          string user_name = opponentRecordNode.Attributes["username"].Value;
          int tier = Convert.ToInt32(opponentRecordNode.Attributes["league"].Value);
          int level = Convert.ToInt32(opponentRecordNode.Attributes["level"].Value);
          int opponent_old_pvp_score = Convert.ToInt32(opponentRecordNode.Attributes["old_pvp_score"].Value);
          int opponent_old_max_pvp_score = Convert.ToInt32(opponentRecordNode.Attributes["old_max_pvp_score"].Value);
          int personCode = Convert.ToInt32(opponentRecordNode.Attributes["person_code"].Value);

          AdvancedArenaData.Record record = new AdvancedArenaData.Record();
          record.Id = rec_id;
          record.BattleId = battle_id;
          record.BattleTime = rec_battle_time;
          record.BattleResult = (AdvancedArenaData.Result)battle_result;
          record.IsDirectPlay = isDirect;
          record.SameBattleVersion = sameBattleVersion;
          record.PossibleRevenge = possibleToRevenge;
          record.UserId = user_id;
          // The opponent level is stored as a string.
          record.UserLevel = level.ToString();
          record.UserName = user_name;
          record.Tier = (AdvancedArenaData.Tier)tier;
          record.PersonCode = personCode;
          record.My_OldPoint = old_pvp_score;
          record.My_OldBestPoint = old_max_pvp_score;
          record.Other_OldPoint = opponent_old_pvp_score;
          record.Other_OldBestPoint = opponent_old_max_pvp_score;
          record.MyTier = (AdvancedArenaData.Tier)myTier;
          record.MyLevel = myLevel;

          GameData._advancedArenaData.AddRecord(record);
        }

        Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.AdvPvPInfoOutput, outputDoc);
      }
      else if (resultCode == "calculate_season")
      {
        GameData._advancedArenaData.CalculatingSeason = true;
        Pj1._gameMgr._stageMgr._curStage._curPage.SetNextPage("PvPLobbyPage");
      }
      else
      {
        string msg = string.Empty;
        switch (resultCode)
        {
          case "invalid":
            msg = "invalid : 비정상 입력값";
            break;
          case "token_failed":
            msg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
            break;
          case "database error":
            msg = "database error = 데이터베이스 관련 에러";
            break;
          default:
            msg = "Unkonwn Result Code. " + resultCode;
            break;
        }

        CommonUi.SetDevErrorPopup(msg);
      }
    }
  }

  public class AdvancedArenaRankingList
  {
    public static XmlDocument MakeInput(AdvancedArenaData.Tier tier)
    {
      XmlDocument doc = new XmlDocument();
      XmlNode node = Common.WriteInputHeader(doc, "adv_pvp_ranking_input", true, true);

      XmlElement element = node.AppendChild(doc.CreateElement("adv_pvp_ranking")) as XmlElement;
      // The tier is sent as its integer value, so a Tier whose value is 2 is sent as league="2".
      element.SetAttribute("league", ((int)tier).ToString());

      return doc;
    }

    public static void ProcessOutput(XmlDocument outputDoc)
    {
      XmlNode root = outputDoc.DocumentElement;

      Util.Assert(root.Attributes.GetNamedItem("type").Value == "adv_pvp_ranking_output");

      string resultCode = root["result"].FirstChild.Value;

      if (resultCode == "success")
      {
        XmlNode node = root["adv_pvp_ranking"];
        // The league comes from the response rather than the request, and it is applied to every
        // ranking entry.
        int league = Convert.ToInt32(node.Attributes["league"].Value);

        // Rankings are emptied before the top list is added, so only this response's entries
        // remain.
        GameData._advancedArenaData.ClearRanking();

        // The path is relative to the root, so entries are read from adv_pvp_ranking/top_ranking.
        XmlNodeList recordNodeList = root.SelectNodes("adv_pvp_ranking/top_ranking/ranking");
        foreach (XmlNode recordNode in recordNodeList)
        {
          int rank = Convert.ToInt32(recordNode.Attributes["rank"].Value);
          int pvp_score = Convert.ToInt32(recordNode.Attributes["pvp_score"].Value);
          int person_code = Convert.ToInt32(recordNode.Attributes["person_code"].Value);
          int skin_code = Convert.ToInt32(recordNode.Attributes["skin_code"].Value);
          string user_id = recordNode.Attributes["user_id"].Value;
          string user_name = recordNode.Attributes["username"].Value;

          AdvancedArenaData.Ranking record = new AdvancedArenaData.Ranking();
          record.Tier = (AdvancedArenaData.Tier)league;
          record.Rank = rank;
          record.Point = pvp_score;
          record.PersonCode = person_code;
          record.SkinCode = skin_code;
          record.UserId = user_id;
          record.UserName = user_name;

          GameData._advancedArenaData.AddRanking(record);
        }

        Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.AdvPvPRankingListOutput, outputDoc);
      }
      else if (resultCode == "calculate_season")
      {
        GameData._advancedArenaData.CalculatingSeason = true;
        Pj1._gameMgr._stageMgr._curStage._curPage.SetNextPage("PvPLobbyPage");
      }
      else
      {
        string msg = string.Empty;
        switch (resultCode)
        {
          case "invalid":
            msg = "invalid : 비정상 입력값";
            break;
          case "token_failed":
            msg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
            break;
          case "database error":
            msg = "database error = 데이터베이스 관련 에러";
            break;
          default:
            msg = "Unkonwn Result Code. " + resultCode;
            break;
        }

        CommonUi.SetDevErrorPopup(msg);
      }
    }
  }

  public class AdvancedArenaReplay
  {
    public static XmlDocument MakeInput(string record_id)
    {
      XmlDocument doc = new XmlDocument();
      XmlNode node = Common.WriteInputHeader(doc, "adv_pvp_battle_replay_input", true, true);

      XmlElement element = node.AppendChild(doc.CreateElement("adv_pvp_battle_replay")) as XmlElement;
      // Unlike the battle request, the replay request sends no revenge flag.
      element.SetAttribute("record_id", record_id);

      return doc;
    }

    public static void ProcessOutput(XmlDocument outputDoc)
    {
      XmlNode root = outputDoc.DocumentElement;

      Util.Assert(root.Attributes.GetNamedItem("type").Value == "adv_pvp_battle_replay_output");

      string resultCode = root["result"].FirstChild.Value;

      if (resultCode == "success")
      {
        // Replays use the same clear-and-fill steps as a battle but leave the season times
        // untouched, and the document is passed to the page as AdvPvPReplay.
        GameData._advancedArenaData.ClearStatistics();
        GameData._advancedArenaData.SetBattleOutputData(root, "adv_pvp_battle_replay");

        AdvancedArenaBattlePage battlePage = Pj1._gameMgr._stageMgr._curStage._pageTable["AdvancedArenaBattlePage"] as AdvancedArenaBattlePage;

        if (battlePage != null)
        {
          battlePage.SetBattleDoc(outputDoc, BattlePlayer.BattleType.AdvPvPReplay);
        }

        Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.AdvPvPReplayOutput, outputDoc);
      }
      else if (resultCode == "calculate_season")
      {
        GameData._advancedArenaData.CalculatingSeason = true;
        Pj1._gameMgr._stageMgr._curStage._curPage.SetNextPage("PvPLobbyPage");
      }
      else
      {
        string msg = string.Empty;
        switch (resultCode)
        {
          case "invalid":
            msg = "invalid : 비정상 입력값";
            break;
          case "token_failed":
            msg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
            break;
          case "database error":
            msg = "database error = 데이터베이스 관련 에러";
            break;
          default:
            msg = "Unkonwn Result Code. " + resultCode;
            break;
        }

        CommonUi.SetDevErrorPopup(msg);
      }
    }
  }
}
