/*
 * Closes a daily dungeon run. On activation it sends the end request. When the reply event
 * arrives, it reads the normal and perfect cherry rewards, shows them in the reward UI and resets
 * the team. Update then waits for that UI to close before IsEnd reports true, so the state
 * finishes only after both the server reply and the player's dismissal.
 */
using UnityEngine;
using System;
using System.Xml;

public class DgDailyEndState : DgState
{
	private bool _isEnd = false;
	/// <summary>
	/// Set once the reward UI is shown; Update polls the UI only while this is true.
	/// </summary>
	private bool _isUiActivate;

	public DgDailyEndState():base()
	{
    }
    
    public override Type GetStateType()
    {
        return Type.MapClear;
    }

	public override void Activate()
	{
		base.Activate();

		// This handler receives the reply to the request sent below; Deactivate unregisters it.
		Pj1._gameMgr.RegisterGameEventHandler(this, new GameMgr.GameEventHandler(this.OnGameEvent));
		
		Pj1.RequestWww("dailydungeon_end", Protocol.DailyDungeonEnd.MakeInput());
	}

	public override void Deactivate()
	{
		base.Deactivate();

		Pj1._gameMgr.UnregisterGameEventHandler(this);
        
	}

	public override void Update()
	{
		if (_isUiActivate)
		{
			// The state ends on the first frame the reward UI reports itself inactive, and
			// clearing _isUiActivate makes this happen once.
			if (!((DungeonDaily)Pj1._dungeon)._dailyCherryAcuqireUi.IsActivate())
			{
				_isUiActivate = false;
				_isEnd = true;
			}
		}
	
	}

	public override void LateUpdate()
	{

		
	}

	public override bool IsEnd()
	{
		return this._isEnd;
	}
	
	//==================================================
	// event
	//==================================================
	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		bool handled = false;
		switch (gameEvent)
		{
		case Pj1.GameEvent.DailyDungeonEndOutput:
		{
			XmlDocument xmlDocument = eventData as XmlDocument;
			XmlNode root = xmlDocument.DocumentElement;
			
			// Both the cherry and cherry_perfect children must exist under dailydungeon_end,
			// because GetCherryRewardData reads their attributes without a null check.
			XmlNode cherryNode = root["dailydungeon_end"].SelectSingleNode("cherry");
			int normalCount = 0;
			string cherryType = GetCherryRewardData(cherryNode, out normalCount);
			
			XmlNode perfectNode = root["dailydungeon_end"].SelectSingleNode("cherry_perfect");
			int perfectCount = 0;
			string perfectType = GetCherryRewardData(perfectNode, out perfectCount);
			
			((DungeonDaily)Pj1._dungeon)._dailyCherryAcuqireUi.ActivateReward(cherryType, normalCount, perfectType, perfectCount);

			_isUiActivate = true;

			// The card deck is emptied and every hero in the team is restored to full HP. SP is
			// set to 0 for magic and priest classes and to 100 for all others.
			GameData._dungeonData._cardDeck.Clear();
			
			TeamData.Team heroDeck = GameData.GetTeam(GameData._dungeonData._teamId);
			for (int i = 0; i < heroDeck._dpHeroList.Count; i++)
			{
				TeamData.Team.DpHero dpHero = heroDeck._dpHeroList[i];
				
				HeroData.Hero hero = GameData._heroData.GetHeroData(dpHero._id);
				
				hero._hp = hero._hpMax;
				hero._sp = (hero._classType == (int)HeroData.ClassType.MAGIC ||
				            hero._classType == (int)HeroData.ClassType.PRIEST) ? 0 : 100;
			}
			
			handled = true;
			break;
		}
			
		}
		return handled;
	}

	/// <summary>
	/// Returns the first reward attribute present, checked in the order str, spr, spd, int, vit,
	/// exp, with its value as count; e.g. a node with spd="3" and exp="5" gives "spd" and 3. With
	/// none present it returns "empty" and 0, and a non-numeric value makes Convert.ToInt32 throw.
	/// </summary>
	private string GetCherryRewardData(XmlNode cherryNode, out int count)
	{
		string result = "empty";
		if (cherryNode.Attributes.GetNamedItem("str") != null)
		{
			result = "str";
			count = Convert.ToInt32(cherryNode.Attributes.GetNamedItem(result).Value);
			
		}
		else if (cherryNode.Attributes.GetNamedItem("spr") != null)
		{
			result = "spr";
			count = Convert.ToInt32(cherryNode.Attributes.GetNamedItem(result).Value);
		}
		else if (cherryNode.Attributes.GetNamedItem("spd") != null)
		{
			result = "spd";
			count = Convert.ToInt32(cherryNode.Attributes.GetNamedItem(result).Value);
		}
		else if (cherryNode.Attributes.GetNamedItem("int") != null)
		{
			result = "int";
			count = Convert.ToInt32(cherryNode.Attributes.GetNamedItem(result).Value);
		}
		else if (cherryNode.Attributes.GetNamedItem("vit") != null)
		{
			result = "vit";
			count = Convert.ToInt32(cherryNode.Attributes.GetNamedItem(result).Value);
		}
		else if (cherryNode.Attributes.GetNamedItem("exp") != null)
		{
			result = "exp";
			count = Convert.ToInt32(cherryNode.Attributes.GetNamedItem(result).Value);
		}
		else
		{
			count = 0;
		}

		return result;
	}
}
