/*
 * Finishes a daily dungeon run. Activation sends the dailydungeon_end request and shows the map
 * clear UI, and the state ends once that UI flags itself for deactivation. The
 * DailyDungeonEndOutput reply, received through the game event subscription, clears the card deck
 * and restores every hero of the dungeon team.
 */
using System;
using System.Xml;

public class DgTempleEndState : DgState
{
	public DgTempleEndState()
	{
	}

	public override DgState.Type GetStateType()
	{
		return DgState.Type.MapClear;
	}

	public override void Activate()
	{
		base.Activate();
		this._mapClearOutputHandled = false;
		Pj1._gameMgr.RegisterGameEventHandler(this, new GameMgr.GameEventHandler(this.OnGameEvent));
		Pj1.RequestWww("dailydungeon_end", Protocol.DailyDungeonEnd.MakeInput(), true);
		this._mapClearUi = new DgTempleMapClear();
		this._mapClearUi.Init();
		this._mapClearUi.Activate();
	}

	public override void Deactivate()
	{
		base.Deactivate();
		Pj1._gameMgr.UnregisterGameEventHandler(this);
		this._mapClearUi.Uninit();
		this._mapClearUi = null;
	}

	public override void Update()
	{
		if (this._mapClearUi != null && this._mapClearUi.IsActive())
		{
			this._mapClearUi.Update();
			// When the UI raises _deactivate, it is deactivated here and the state reports its end
			// through IsEnd.
			if (this._mapClearUi._deactivate)
			{
				this._mapClearUi.Deactivate();
				this._mapClearOutputHandled = true;
			}
		}
	}

	public override void LateUpdate()
	{
	}

	public override bool IsEnd()
	{
		return this._mapClearOutputHandled;
	}

	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		bool result = false;
		switch (gameEvent)
		{
			case Pj1.GameEvent.DailyDungeonEndOutput:
			{
				XmlDocument xmlDocument = eventData as XmlDocument;
				XmlNode documentElement = xmlDocument.DocumentElement;
				XmlNode cherryNode = documentElement["dailydungeon_end"].SelectSingleNode("cherry");
				int cherryCount;
				this.GetCherryRewardData(cherryNode, out cherryCount);
				GameData._dungeonData._cardDeck.Clear();
				TeamData.Team team = GameData.GetTeam(GameData._dungeonData._teamId);
				// Each hero returns to full HP; heroes of class type 1 or 2 restart with 0 SP and
				// all others with 100.
				for (int i = 0; i < team._dpHeroList.Count; i++)
				{
					TeamData.Team.DpHero dpHero = team._dpHeroList[i];
					HeroData.Hero heroData = GameData._heroData.GetHeroData(dpHero._id);
					heroData._hp = heroData._hpMax;
					if (heroData._classType == 1 || heroData._classType == 2)
					{
						heroData._sp = 0;
					}
					else
					{
						heroData._sp = 100;
					}
				}
				// True marks the event as handled; other events return false.
				result = true;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the name of the first attribute found in the order str, spr, spd, int, vit, exp,
	/// with its value as count. For example, a cherry node with spd 5 and exp 2 gives spd and 5.
	/// With none of them it returns the text empty and 0, and a non-numeric value makes
	/// Convert.ToInt32 throw.
	/// </summary>
	private string GetCherryRewardData(XmlNode cherryNode, out int count)
	{
		string text = "empty";
		if (cherryNode.Attributes.GetNamedItem("str") != null)
		{
			text = "str";
			count = Convert.ToInt32(cherryNode.Attributes.GetNamedItem(text).Value);
		}
		else if (cherryNode.Attributes.GetNamedItem("spr") != null)
		{
			text = "spr";
			count = Convert.ToInt32(cherryNode.Attributes.GetNamedItem(text).Value);
		}
		else if (cherryNode.Attributes.GetNamedItem("spd") != null)
		{
			text = "spd";
			count = Convert.ToInt32(cherryNode.Attributes.GetNamedItem(text).Value);
		}
		else if (cherryNode.Attributes.GetNamedItem("int") != null)
		{
			text = "int";
			count = Convert.ToInt32(cherryNode.Attributes.GetNamedItem(text).Value);
		}
		else if (cherryNode.Attributes.GetNamedItem("vit") != null)
		{
			text = "vit";
			count = Convert.ToInt32(cherryNode.Attributes.GetNamedItem(text).Value);
		}
		else if (cherryNode.Attributes.GetNamedItem("exp") != null)
		{
			text = "exp";
			count = Convert.ToInt32(cherryNode.Attributes.GetNamedItem(text).Value);
		}
		else
		{
			count = 0;
		}
		return text;
	}

	private bool _mapClearOutputHandled;

	private DgTempleMapClear _mapClearUi;
}
