/*
 * Builds the expedition_info request and applies its response to the shared
 * GameData._expeditionData. MakeInput writes only the common header. ProcessOutput checks the
 * response type and, on success, passes the expedition_info element to SetExpeditionData before
 * raising ExpeditionInfoOutput, so listeners see data that is already updated. SetExpeditionData
 * is public and ExpeditionStart also feeds it the expedition_start element, so both responses
 * update the same state by the same rules. Any other result code ends in a developer error popup
 * and leaves the expedition data untouched.
 */
using System.Xml;

namespace Protocol {
	public class ExpeditionInfo
	{
		///////////////////////////////////////////////////////////////////////////
		#region << Request >>

		public static XmlDocument MakeInput() {
			// The request body is only the common header; no expedition-specific element is
			// appended.
			XmlDocument srcIntputDoc  = new XmlDocument();
			XmlNode hd = Common.WriteInputHeader( srcIntputDoc, "expedition_info_input", true, true );
			
			return( srcIntputDoc );
		}

		#endregion
		///////////////////////////////////////////////////////////////////////////
		#region << Response >>

		public static void ProcessOutput( XmlDocument outputDoc ) {
			XmlNode root = outputDoc.DocumentElement;
			// Confirms the document is this protocol's response before any field is read; the
			// result code is then taken from the first child of the result element.
			Util.Assert( root.Attributes.GetNamedItem("type").Value == "expedition_info_output" );

			string code = root["result"].FirstChild.Value;
			if( code == "success" ) {
				XmlNode expeditionInfoNode = root["expedition_info"];
				// Data is updated before the game event fires so ExpeditionInfoOutput handlers
				// read the new values.
				SetExpeditionData(expeditionInfoNode);
				
				Pj1._gameMgr.OnGameEvent( Pj1.GameEvent.ExpeditionInfoOutput, outputDoc );
			}
			else {
				string msg = string.Empty;
				switch( code ) {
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
						// Unrecognised codes are kept in the popup text so they stay visible.
						msg = "Unkonwn Result Code. " + code;
						break;
				}
				
				CommonUi.SetDevErrorPopup( msg );
			}
			
		}
		
		public static void SetExpeditionData(XmlNode expeditionInfoNode)
		{
			// Each top-level attribute is optional: a missing one leaves the previous value in
			// _expeditionData, so a partial response only overwrites what it carries.
			if(expeditionInfoNode.Attributes["id"] != null)
			{
				GameData._expeditionData.Id = System.Convert.ToInt32(expeditionInfoNode.Attributes["id"].Value);
			}
			if(expeditionInfoNode.Attributes["start"] != null)
			{
				// Flags are true only for the exact text "1"; "0", "true" or any other text
				// becomes false.
				GameData._expeditionData.Start = expeditionInfoNode.Attributes["start"].Value == "1";
			}
			if(expeditionInfoNode.Attributes["finish"] != null)
			{
				GameData._expeditionData.Finish = expeditionInfoNode.Attributes["finish"].Value == "1";
			}
			if(expeditionInfoNode.Attributes["level"] != null)
			{
				GameData._expeditionData.Level = System.Convert.ToInt32(expeditionInfoNode.Attributes["level"].Value);
			}
			if(expeditionInfoNode.Attributes["last_clear_stage"] != null)
			{
				GameData._expeditionData.LastClearStage = System.Convert.ToInt32(expeditionInfoNode.Attributes["last_clear_stage"].Value);
			}
			if(expeditionInfoNode.Attributes["next_refresh_time"] != null)
			{
				// Times are parsed as Int32, and Convert.ToInt32 throws on text that is not an
				// integer or does not fit in 32 bits.
				GameData._expeditionData.NextRefreshTime = System.Convert.ToInt32(expeditionInfoNode.Attributes["next_refresh_time"].Value);
			}
			if(expeditionInfoNode.Attributes["start_date"] != null)
			{
				// The start_date attribute is stored in StartedPlayTime.
				GameData._expeditionData.StartedPlayTime = System.Convert.ToInt32(expeditionInfoNode.Attributes["start_date"].Value);
			}
			if(expeditionInfoNode.Attributes["next_season_time"] != null)
			{
				GameData._expeditionData.NextSeasonTime = System.Convert.ToInt32(expeditionInfoNode.Attributes["next_season_time"].Value);
			}
			
			XmlNodeList herolistNode = expeditionInfoNode.SelectNodes("herolist/hero");
			
			// A non-empty hero list replaces the party: members and their default stats are
			// cleared and rebuilt from the response in document order.
			if(herolistNode != null && herolistNode.Count > 0)
			{
				GameData._expeditionData.ClearMember();
				GameData._expeditionData.ClearHeroDefaultData();

				foreach(XmlNode heroNode in herolistNode)
				{
					uint id = System.Convert.ToUInt32(heroNode.Attributes["id"].Value);
					HeroData.Hero hero = GameData._heroData.GetHeroData(id);
					if(hero == null)
					{
						// An unknown hero id asserts and then returns at once, which leaves the
						// party partly rebuilt and skips the stage parsing below.
						Util.Assert(false, string.Format("Null exception, expedition hero id : {0}", id));
						return;
					}
					hero._hp = System.Convert.ToInt32(heroNode.Attributes["hp"].Value);
					hero._mp = System.Convert.ToInt32(heroNode.Attributes["mp"].Value);
					hero._sp = System.Convert.ToInt32(heroNode.Attributes["sp"].Value);
					
					GameData._expeditionData.AddMember(hero);
				
					// insert member default data
					ExpeditionData.HeroDefaultData defaultData = new ExpeditionData.HeroDefaultData();
					// The default record keeps the hp, mp and sp values as received, keyed by hero
					// id.
					defaultData.Id = id;
					defaultData.Hp = hero._hp;
					defaultData.Mp = hero._mp;
					defaultData.Sp = hero._sp;
					
					GameData._expeditionData.SetHeroDefaultData(defaultData);
				}
			}
			else {
				// Without a hero list the current members are kept, but each member's _hp is set
				// to -1 and its default record is rebuilt with only Id and that -1 Hp filled in.
				GameData._expeditionData.ClearHeroDefaultData();
				// insert member default data
				for(int i = 0; i < GameData._expeditionData.GetMembersCount(); ++i)
				{
					var hero = GameData._expeditionData.GetMember(i);
					hero._hp = -1;
					ExpeditionData.HeroDefaultData defaultData = new ExpeditionData.HeroDefaultData();
					defaultData.Id = hero._id;
					defaultData.Hp = hero._hp;

					GameData._expeditionData.SetHeroDefaultData(defaultData);
				}
			}

			XmlNodeList stagesNode = expeditionInfoNode.SelectNodes("stages/stage");
			// A non-empty stage list replaces all stage info; an absent or empty one keeps the
			// stages already stored.
			if(stagesNode != null && stagesNode.Count > 0)
			{
				GameData._expeditionData.ClearStageInfo();

				foreach(XmlNode stageNode in stagesNode)
				{
					ExpeditionStage stage = new ExpeditionStage();
					stage.Id = System.Convert.ToInt32(stageNode.Attributes["id"].Value);
					// The monster team is optional; without it the stage keeps whatever Team the
					// ExpeditionStage constructor gives.
					XmlNode monsterTeamNode = stageNode["monster_team"];
					if(monsterTeamNode != null)
					{
						stage.Team = new TeamData.Team();
						stage.Team._leaderHeroId = System.Convert.ToUInt32(monsterTeamNode.Attributes["leader_hero_id"].Value);
					
						// Team level defaults to 0 and is copied onto every monster of this team.
						int monsterLevel = 0;
						if(monsterTeamNode.Attributes["level"] != null)
						{
							monsterLevel = System.Convert.ToInt32(monsterTeamNode.Attributes["level"].Value);
						}

						XmlNodeList monsterNodeList = monsterTeamNode.SelectNodes("hero");
						foreach( XmlNode monsterNode in monsterNodeList ) {
							ExpeditionEnemy enemy = new ExpeditionEnemy();
							enemy._id = System.Convert.ToUInt32( monsterNode.Attributes["id"].Value );
							enemy._code = System.Convert.ToUInt32( monsterNode.Attributes["code"].Value );
							// Position comes from the x and y attributes; id, code, x and y are
							// required, and a missing one throws.
							enemy._pos = new BtPos( System.Convert.ToInt32( monsterNode.Attributes["x"].Value ), System.Convert.ToInt32( monsterNode.Attributes["y"].Value ) );
							enemy._level = monsterLevel;
							if(monsterNode.Attributes["hp"] != null)
							{
								enemy.Hp = System.Convert.ToInt32( monsterNode.Attributes["hp"].Value );
							}
							if(monsterNode.Attributes["mp"] != null)
							{
								enemy.Mp = System.Convert.ToInt32( monsterNode.Attributes["mp"].Value );
							}
							if(monsterNode.Attributes["sp"] != null)
							{
								enemy.Sp = System.Convert.ToInt32( monsterNode.Attributes["sp"].Value );
							}
							if(monsterNode.Attributes["sp"] != null)
							{
								enemy.Sp = System.Convert.ToInt32( monsterNode.Attributes["sp"].Value );
							}
							// Each of these optional per-stat bonus attributes is passed to
							// SetFinalStatsBonus under its own attribute name; missing ones are
							// skipped.
							string[] statsNames = { "phy_atk_r", "mag_atk_r", "spr_atk_r", "phy_def_r", "mag_def_r", "spr_def_r", "hp_max_r" };
							for(int i = 0; i < statsNames.Length; ++i)
							{
								if(monsterNode.Attributes[statsNames[i]] != null)
								{
									enemy.SetFinalStatsBonus(statsNames[i], System.Convert.ToInt32( monsterNode.Attributes[statsNames[i]].Value ) );
								}	
							}
							
							stage.Team.AddDpHero( enemy );
						}
					}
					XmlNode prizesNode = stageNode["prizes"];
					if(prizesNode != null)
					{
						XmlNodeList prizeNodeList = prizesNode.SelectNodes("prize");
						foreach(XmlNode prizeNode in prizeNodeList)
						{
							CommonPrize prize = new CommonPrize(prizeNode);
							stage.AddPrize(prize);
						}
					}
					// Prizes are sorted once all are added, even when the stage had no prizes
					// element.
					stage.SortPrize();
					GameData._expeditionData.AddStage(stage);
				}
			}
		}
		#endregion
	}
}
