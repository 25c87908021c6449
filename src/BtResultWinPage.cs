/// <summary>
/// Shows the victory result of a battle and writes the server's result XML back into client state.
/// Activate hides the battle and action-order panels, plays the win sound, and copies each listed
/// hero's hp, sp or mp, level and experience onto that hero's data. It then flags the current
/// dungeon node as won and starts the result hero UI with its win animation. Update polls that UI
/// and raises the end flag once the UI is no longer active, which the caller reads through IsEnd.
/// Deactivate clears the active flag and shows the battle panel again.
/// </summary>
public class BtResultWinPage : BtResultPage
{
	private bool _isActive;
	/// <summary>
	/// Cleared on every Activate so a reused page does not report an earlier end; only Update sets
	/// it.
	/// </summary>
	private bool _isEnd;

	public override void Init()
	{
	}


	public override void Uninit()
	{
	}


	public bool IsActive()
	{
		return _isActive;
	}


	/// <summary>
	/// battleResultNode must hold herolist/hero elements carrying id, hp, hp_max, level, get_exp,
	/// exp and next_exp plus sp or mp; a missing required attribute makes the indexer yield null
	/// and the Value read throws.
	/// </summary>
	public override void Activate(System.Xml.XmlNode battleResultNode)
	{
		_isActive = true;
		_isEnd = false;

		// set battle ui active false
		{
			// Transform.Find returns null for a missing path, so this chain throws if
			// Anchor/Battle is absent.
			UnityEngine.GameObject battleTr = Pj1._battlePlayer._newBattleUi._pageGo.transform.Find("Anchor/Battle").gameObject;
			battleTr.SetActive(false);
		}

		// set actionorder ui active false
		{
			UnityEngine.GameObject actionorderTr = Pj1._battlePlayer._newBattleUi._pageGo.transform.Find("Anchor/ActionOrder").gameObject;
			actionorderTr.SetActive(false);
		}

		Pj1._soundMgr.AddSound("evm_win", false);

		// hero list
		System.Xml.XmlNodeList xmlHeroList = battleResultNode.SelectNodes("./herolist/hero");
		// Only the first five hero elements are read; extra ones are ignored, and with fewer the
		// remaining iterations do nothing.
		for (int index = 0; index < 5; index++)
		{
			if (index < xmlHeroList.Count)
			{
				System.Xml.XmlNode xmlHero = xmlHeroList[index];
				uint heroId = System.Convert.ToUInt32(xmlHero.Attributes["id"].Value);
				HeroData.Hero heroData = GameData._heroData.GetHeroData(heroId);

				int hp = System.Convert.ToInt32(xmlHero.Attributes["hp"].Value);
				int hpMax = System.Convert.ToInt32(xmlHero.Attributes["hp_max"].Value);

				int sp = 0;
				// Knight and Orb heroes take sp when that attribute exists; any other class, or a
				// Knight or Orb without sp, falls back to mp, and with neither the assert fires
				// and sp stays 0. Example: with sp="40" and mp="10", an Orb gets 40 and a hero of
				// a class other than Knight or Orb gets 10.
				if (((heroData._classType == HeroData.ClassType.Knight) || (heroData._classType == HeroData.ClassType.Orb)) && (xmlHero.Attributes["sp"] != null))
				{
					sp = System.Convert.ToInt32(xmlHero.Attributes["sp"].Value);
				}
				else if (xmlHero.Attributes["mp"] != null)
				{
					sp = System.Convert.ToInt32(xmlHero.Attributes["mp"].Value);
				}
				else
				{
					// others must have mp
					Util.Assert(false);
				}

				int level = System.Convert.ToInt32(xmlHero.Attributes["level"].Value);
				int getExp = System.Convert.ToInt32(xmlHero.Attributes["get_exp"].Value);
				int exp = System.Convert.ToInt32(xmlHero.Attributes["exp"].Value);
				int nextExp = System.Convert.ToInt32(xmlHero.Attributes["next_exp"].Value);

				// Values are stored exactly as sent, without clamping, so an hp above hp_max is
				// kept as is.
				heroData._hp = hp;
				heroData._hpMax = hpMax;
				heroData._sp = sp;
				heroData._level = level;
				heroData._exp = exp;
				heroData._nextExp = nextExp;
				heroData._get_exp = getExp;
			}
		}

		// prize list
		System.Xml.XmlNodeList xmlResultList = battleResultNode.SelectNodes("./prize");
		Util.Assert(xmlResultList.Count <= 1);

		UnityEngine.Transform prizeTr = null;
		if (prizeTr != null)
		{
			if (xmlResultList.Count > 0)
			{
				UnityEngine.Transform itemTr = prizeTr.Find("Slot/Item");
				UnityEngine.Transform resTr = prizeTr.Find("Slot/Res");

				itemTr.gameObject.SetActive(false);
				resTr.gameObject.SetActive(false);

				System.Xml.XmlNode xmlResult = xmlResultList[0];
				Util.Assert(xmlResult.ChildNodes.Count == 1);

				Prize prize = new Prize();
				prize.Load(xmlResult);
				GameData._dungeonData.AddAcqPrize(prize);

				switch (xmlResult.FirstChild.Name)
				{
					case "item":
						itemTr.gameObject.SetActive(true);

						string itemName = ItemUtil.GetStrValue(prize._itemCode.ToString(), ItemUtil.DbAtrbBase.type);
						Util.Assert(prize._itemCode != (uint)0);

						prizeTr.Find("Label_name").GetComponent<UILabel>().text = itemName;

						itemTr.Find("Sprite_Grade").GetComponent<UISprite>().spriteName = ItemUtil.GetItemGradeSpriteName(prize._itemCode, 0);
						itemTr.Find("Sprite_Item").GetComponent<UISprite>().spriteName = ItemUtil.GetItemSpriteNameAsType(System.Convert.ToInt32(itemName));
						break;

					case "silver":
						resTr.gameObject.SetActive(true);

						prizeTr.Find("Label_name").GetComponent<UILabel>().text = "은화";
						resTr.Find("SpriteRes").GetComponent<UISprite>().spriteName = "icon_silvercoin";
						Util.Assert(prize._silver > 0);
						resTr.Find("Label_cnt").GetComponent<UILabel>().text = string.Format("x {0}", prize._silver);
						break;

					case "cherry":
						resTr.gameObject.SetActive(true);

						Util.Assert(xmlResult.FirstChild.Attributes.Count == 1);
						System.Xml.XmlAttribute subNode = xmlResult.FirstChild.Attributes[0];

						switch (subNode.Name)
						{
							case "str":
								prizeTr.Find("Label_name").GetComponent<UILabel>().text = "검의 열매";
								resTr.Find("SpriteRes").GetComponent<UISprite>().spriteName = "stat_1";
								break;

							case "spd":
								prizeTr.Find("Label_name").GetComponent<UILabel>().text = "속의 열매";
								resTr.Find("SpriteRes").GetComponent<UISprite>().spriteName = "stat_2";
								break;

							case "spr":
								prizeTr.Find("Label_name").GetComponent<UILabel>().text = "기의 열매";
								resTr.Find("SpriteRes").GetComponent<UISprite>().spriteName = "stat_3";
								break;

							case "int":
								prizeTr.Find("Label_name").GetComponent<UILabel>().text = "지의 열매";
								resTr.Find("SpriteRes").GetComponent<UISprite>().spriteName = "stat_4";
								break;

							case "vit":
								prizeTr.Find("Label_name").GetComponent<UILabel>().text = "체의 열매";
								resTr.Find("SpriteRes").GetComponent<UISprite>().spriteName = "stat_5";
								break;

							default:
								Util.Assert(false);
								break;
						}

						int cherryCount = System.Convert.ToInt32(subNode.Value);
                        Util.Assert(!((cherryCount <= 0) || (cherryCount != prize.GetTotalCherryCount())));

						resTr.Find("Label_cnt").GetComponent<UILabel>().text = string.Format("x {0}", cherryCount);
						break;

					default:
						Util.Assert(false);
						break;
				}

				prizeTr.gameObject.SetActive(true);
			}
			else
			{
				prizeTr.gameObject.SetActive(false);
			}
		}

		Pj1._dungeon.GetCurNode()._monsterNodeData._isWin = true;
		Pj1._dungeon.GetCurNode()._monsterNodeData._isRetry = false;
		// Expedition battles hand the current expedition team to the result UI; every other
		// dungeon type passes null.
		if (Pj1._dungeon.GetDungeonTypeName() == "expedition")
		{
			Pj1._dungeon._resultHeroUi.Activate(GameData._expeditionData.GetCurTeam(), DgResultHeroUi.Battle.Expedition, null, DgResultHeroUi.ANIMATION_STEP.WINANI);
		}
		else
		{
			Pj1._dungeon._resultHeroUi.Activate(null, DgResultHeroUi.Battle.Dungeon, null, DgResultHeroUi.ANIMATION_STEP.WINANI);
		}
	}


	public override void Deactivate()
	{
		_isActive = false;

		// set battle ui active true
		{
			UnityEngine.GameObject battleTr = Pj1._battlePlayer._newBattleUi._pageGo.transform.Find("Anchor/Battle").gameObject;
			battleTr.SetActive(true);
		}
	}


	/// <summary>
	/// The end flag turns true on the first Update in which the result hero UI reports itself
	/// inactive and is not reset until the next Activate.
	/// </summary>
	public override void Update()
	{
		if (!Pj1._dungeon._resultHeroUi.IsActivate())
		{
			_isEnd = true;
		}
	}


	public override bool IsEnd()
	{
		return _isEnd;
	}
}
