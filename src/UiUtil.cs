/*
 * Static helpers for an NGUI-based Unity UI. They keep a stack of hidden previous pages, fill
 * hero, dungeon, skill, prize, picture and polish widgets from game tables and player data, and
 * walk transform trees to set layers, pivots, sizes and scroll-view scale. Most fill methods find
 * child objects by fixed names through Transform.Find and read text through TableData.GetStr. The
 * only state held here is the previous-page list. Some methods feed others: GetPolishDataFromXml
 * builds the lists that SetPolishInfo shows and colours with SetPolishColor, SetPrize falls back
 * to SetPictureUI for fixed pictures, and SetSkillInfo asks GetSkillRange which range child to
 * show.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public class UiUtil{
	
	/// <summary>
	/// Layer numbers for the main view and the UI layers, kept as ints from 8 to 30 within Unity's
	/// 0–31 layer range, so they can be cast for gameObject.layer or SetUiLayer.
	/// </summary>
	public enum LayerName{
		Main	= 8,
		// UI
		UI_0_0 = 9,
		UI_0_1 = 10,
		UI_0_2 = 11,
		UI_0_3 = 12,
		UI_0_4 = 13,
		UI_1_0 = 14,
		UI_1_1 = 15,
		UI_1_2 = 16,
		UI_1_3 = 17,
		UI_1_4 = 18,
		UI_2_0 = 19,
		UI_2_1 = 20,
		UI_2_2 = 21,
		UI_2_3 = 22,
		UI_2_4 = 23,
		UI_3_0 = 24,
		UI_4_0 = 25,
		UI_5_0 = 26,
		UI_Popup = 27,
		UI_Tutorial = 28,
		UI_Tutorial_Popup = 29,
		UI_Final_Popup = 30,
		/// <summary>
		/// This works out to 19 + 7 = 26, the same number as UI_5_0, so casting 26 back to
		/// LayerName cannot tell the two names apart.
		/// </summary>
		UI_2_7 = UI_2_0 + 7,
	}

	/// <summary>
	/// Stack of hidden pages, with the last element as the top. The PreviousPage setter pushes and
	/// pops it, the getter peeks at it, and ClearPreviousPage empties it.
	/// </summary>
	private static List<GameObject> previousPageList	= new List<GameObject>();
	public static GameObject PreviousPage{
		set{
			// Assigning a page hides it, pushes it and tells the daily-quest UI through
			// Pj1._dailyQuestMgr. Assigning null pops the top entry, or does nothing when the
			// stack is empty. The same object can be pushed more than once.
			if(value != null){
				value.SetActive(false);
				previousPageList.Add(value);

				Pj1._dailyQuestMgr.GetDailyQuestUi().ProcessQuestWindowClose();
			}else{
				// 팝업 닫힐때 현재 스테이지에서 저장하고 있는 이전페이지의 index도 삭제
				if(previousPageList.Count > 0){
					previousPageList.RemoveAt(previousPageList.Count-1);
				}
			}
		}
		get{
			// Returns the top page without removing it, or null when the stack is empty.
			if(previousPageList.Count > 0){
				return previousPageList[previousPageList.Count-1];
			}else{
				return null;
			}
		}
	}

	public static void ClearPreviousPage(){
		previousPageList.Clear();
		// Also resets the record kept by the current stage, reached through
		// Pj1._gameMgr._stageMgr, so a current stage has to exist when this is called.
		Pj1._gameMgr._stageMgr._curStage.ClearPreviousPage();
	}

	/// <summary>
	/// Depth-first: tr and every descendant end with the given layer. Each child is set once in the
	/// loop and again when its own recursive call begins.
	/// </summary>
	public static void SetUiLayer(Transform tr, int layer){
		tr.gameObject.layer = layer;
		for(int i=0; i<tr.childCount; ++i){
			Transform t = tr.GetChild(i);
			t.gameObject.layer = layer;

			SetUiLayer(t, layer);
		}
	}

	/// <summary>
	/// Fills whichever widgets are passed and skips any that are null. HP is shown as a ratio and
	/// as "hp/max", and SP is shown against a fixed maximum of 100.
	/// </summary>
	public static void UpdateHeroInfo(HeroData.Hero hero, UITexture portraitSprite, UILabel levelLabel, UILabel nameLabel, 
										UISlider hpSlider = null,	UILabel hpLabel = null,
										UISlider spSlider = null, 	UILabel spLabel = null){
		if(portraitSprite != null){
			string thumbName= string.Format("thumb{0}", Util.GetThreeFiguresHeroPersonCodeStr(hero._code));
			Util.SetHeroThumb(portraitSprite, thumbName, hero._clothesIndex, UIDrawCall.Clipping.AlphaClip);

			// A hero at zero HP gets a dark grey tint (0.2, 0.2, 0.2), and any other hero gets a
			// white tint, which undoes an earlier dimming when the widget is reused.
			if(hero._hp == 0){
				portraitSprite.color = new Color(0.2f, 0.2f, 0.2f);
			}else{
				portraitSprite.color = new Color(1f, 1f, 1f);
			}
		}
		if(levelLabel != null){
			levelLabel.text		= "Lv." + hero._level;
		}
		if(nameLabel != null){
			string hero_name = TableData.GetStr("db_hero", hero._code.ToString(), "name");

			nameLabel.text = hero_name;
		}

		if(hpSlider != null){
			// Both values are cast to float first, so 30 HP of 120 gives 0.25 rather than an
			// integer quotient of 0.
			hpSlider.value	= (float)hero._hp/(float)hero._hpMax;
		}
		if(hpLabel != null){
			hpLabel.text		= string.Format("{0}/{1}", hero._hp, hero._hpMax);
		}

		if(spSlider != null){
			// An _sp of 40 gives a slider value of 0.4 and the label "40/100".
			spSlider.value	= hero._sp/100f;
		}
		if(spLabel != null){
			spLabel.text		= string.Format("{0}/{1}", hero._sp, 100);
		}
	}	

	/// <summary>
	/// Copies the running dungeon totals from GameData._dungeonData into the given labels, skipping
	/// null ones. Silver gets thousands separators from Util.GetComma.
	/// </summary>
	public static void UpdateDungeonTotalAcquireInfo(UILabel chestLabel, UILabel silverLabel, UILabel cherryLabel, UILabel heroPicLabel){
		if(chestLabel != null){
			chestLabel.text		= GameData._dungeonData._totalItemCount.ToString();
		}
		if(silverLabel != null){
			silverLabel.text	= Util.GetComma(GameData._dungeonData._totalSilver);
		}
		if(cherryLabel != null){
			cherryLabel.text	= GameData._dungeonData._totalCherryCount.ToString();
		}
		if(heroPicLabel != null){
			heroPicLabel.text	= GameData._dungeonData._totalHeroPicCount.ToString();
		}
	}	
	
	// 스킬 정보 업데이트
	public static void UpdateSkillInfo(SkillData skillData, UILabel skillIconClassLabel, UILabel skillIconLevelLabel,
										UILabel skillLevelLabel, UISlider skillLevelGaugeSlider, UILabel skillNameLabel, UILabel skillInfoLabel)
	{
		// Uses the first character of _type, upper-cased, so "abc" shows "A". Substring(0, 1)
		// needs _type to have at least one character.
		if(skillIconClassLabel != null)	skillIconClassLabel.text= skillData._type.Substring(0, 1).ToUpper();
		if(skillIconLevelLabel != null)	skillIconLevelLabel.text= string.Empty;

		if(skillLevelLabel != null)
		{
			// The gauge slider is only touched inside this check, so whenever skillLevelLabel is
			// passed, skillLevelGaugeSlider has to be passed too.
			skillLevelLabel.gameObject.SetActive(false);
			skillLevelGaugeSlider.gameObject.SetActive(false);
		}

		if(skillNameLabel != null){
			string skill_name = TableData.GetStr("db_skill", skillData._id.ToString(), "name");

			skillNameLabel.text = skill_name;
		}

		if(skillInfoLabel != null){
			string skill_info = TableData.GetStr("db_skill", skillData._id.ToString(), "desc");

			// The table description goes through BattleUi.MakeNGUIColorText before it is shown, in
			// the same way as in SetSkillInfo.
			skillInfoLabel.text = BattleUi.MakeNGUIColorText(skill_info);
		}
	}
	
	/// <summary>
	/// Moves the tooltip sideways by half the icon width plus half the tooltip width, scaled by
	/// 1/360. The tooltip goes right of an icon with negative x and left of any other. With
	/// iconWidth 100 and tooltipWidth 200, the offset is (50 + 100) / 360 ≈ 0.417.
	/// </summary>
	public static Vector3 CalcTooltipPos(Vector3 iconPos, int iconWidth, int tooltipWidth){
		// Each half uses integer division, so an odd width loses its remainder, e.g. 101/2 is 50.
		float offsetX = (iconWidth/2 + tooltipWidth/2)/ 360f;
		Vector3 pos = iconPos;
		pos.x += iconPos.x < 0 ? offsetX :  -offsetX;

		return pos;
	}
	
	/// <summary>
	/// Scales the size of the sprite on tr, and of its descendants when recursively is true. The
	/// result is truncated to int, so width 75 × 1.5 = 112.5 becomes 112. Repeated calls compound
	/// and keep losing fractions.
	/// </summary>
	public static void MultiplySpriteDimension(Transform tr, float multiplier, bool recursively)
	{
		UISprite sprite	= tr.GetComponent<UISprite>();

		if(sprite != null){
			sprite.width	= (int)(sprite.width * multiplier);
			sprite.height	= (int)(sprite.height * multiplier);
		}
		
		// 자식검색..
		if(recursively){
			for(int i=0; i<tr.childCount; ++i){
				Transform t = tr.GetChild(i);
				
				MultiplySpriteDimension(t, multiplier, recursively);
			}		
		}
	}
	
	/// <summary>
	/// Sets the pivot on tr's UISprite, if it has one, and also on every descendant sprite when
	/// recursively is true.
	/// </summary>
	public static void SetSpritePivot(Transform tr, UIWidget.Pivot pivot,  bool recursively){
		UISprite sprite	= tr.GetComponent<UISprite>();
		
		if(sprite != null){
			sprite.pivot	= pivot;
		}

		// 자식검색..
		if(recursively){
			for(int i=0; i<tr.childCount; ++i){
				Transform t = tr.GetChild(i);
				
				SetSpritePivot(t, pivot, recursively);
			}		
		}
	}
	
	/// <summary>
	/// Gives the widest sprite in the subtree, each width multiplied by its own localScale.x only,
	/// not by its parents' scales. A root sprite of 100 at scale 1 with a child sprite of 80 at
	/// scale 2 gives 160. It returns 0 when the subtree has no sprite.
	/// </summary>
	public static float GetMaxSpriteDimensionWidth(Transform tr)
	{
		float width = 0;
		
		UISprite sprite	= tr.GetComponent<UISprite>();
		
		if(sprite != null){
			width = sprite.width * tr.localScale.x;
		}
		for(int i=0; i<tr.childCount; ++i){
			Transform t = tr.GetChild(i);
			width = Mathf.Max(width, GetMaxSpriteDimensionWidth(t));
            
		}		
		return width;
	}

	/// <summary>
	/// Works the same way as GetMaxSpriteDimensionWidth but measures BoxCollider size.x times the
	/// object's own localScale.x.
	/// </summary>
	public static float GetMaxColliderDimensionWidth(Transform tr)
	{
		float width = 0;
		
		BoxCollider collider	= (BoxCollider)tr.GetComponent<BoxCollider>();
		
		if(collider != null){
			width = collider.size.x * tr.localScale.x;
		}
		for(int i=0; i<tr.childCount; ++i){
			Transform t = tr.GetChild(i);
			width = Mathf.Max(width, GetMaxColliderDimensionWidth(t));
            
		}		
		return width;
	}

	/// <summary>
	/// For every scroll view under tr, including inactive ones, this counters a root scale other
	/// than one. Only rootGo's localScale.x is used, and it is applied along the axis across the
	/// scroll. After that, horizontal panels get their clip height tripled. The edits multiply
	/// existing values, so calling this again on the same tree compounds them.
	/// </summary>
	public static void ProcessScrollViewComponent(Transform tr, GameObject rootGo)
	{
		if(tr == null) return;
		if(rootGo == null) return;

		Transform rootTr = rootGo.transform;
		
		if(rootTr == null) return;
		
		UIScrollView[] scrollviewArr = tr.GetComponentsInChildren<UIScrollView>(true);

		if(scrollviewArr == null) return;
		
		for(int i=0; i<scrollviewArr.Length; ++i)
		{
			UIScrollView scrollview = scrollviewArr[i];
			
			if(scrollview == null) continue;
			if(scrollview.gameObject == null) continue;
			if(scrollview.gameObject.transform == null) continue;
			
			UIPanel panel 			= scrollview.gameObject.GetComponent<UIPanel>();
			Transform scrollviewTr 	= scrollview.gameObject.transform;
			
			// TopLevel GameObject 의 scale 이 Vector3.one 이 아니면 Sum Effect 를 예상수 없는 경우가 있으니 보정해준다.
			if(rootTr.localScale != Vector3.one){
				// Drag areas are collected before any scale changes and are adjusted along the
				// same axis as the scroll view.
				UIDragScrollView[] dragscrollviewArr	= scrollviewTr.GetComponentsInChildren<UIDragScrollView>(true);
				
				// A root scale x of 0.5 gives a divider of 2.
				float divider = 1.0f / rootTr.localScale.x;

				// For vertical scrolling, the panel x scale becomes divider (2 in the example),
				// which cancels the root's 0.5 on x. The item parent is set to the root's x (0.5)
				// to restore item proportions inside that compensated panel.
				if(scrollview.movement == UIScrollView.Movement.Vertical){
					Vector3 uiPanelScale	= new Vector3(divider, 1.0f, 1.0f);
					scrollviewTr.localScale 	= uiPanelScale;

					// 반대쪽에 값을 곱하는 ItemTr 처리..
					if(scrollviewTr.Find("scroll_view_item_parent") != null){
						scrollviewTr.Find("scroll_view_item_parent").localScale = new Vector3(1.0f / divider, 1.0f, 1.0f);
					}

					if(panel != null){
						Vector4 clipRange 	= panel.clipRange;
						// The clip centre x and width z are divided by divider, which means
						// multiplied by the root x: in the example, a width of 400 becomes 200.
						clipRange.x 	   /= divider;
						clipRange.z 	   /= divider;
						panel.clipRange 	= clipRange;
					}
				
					if(dragscrollviewArr != null){
						for(int j=0; j<dragscrollviewArr.Length; ++j){
							if(dragscrollviewArr[j] == null) continue;
							if(dragscrollviewArr[j].gameObject == null) continue;
							if(dragscrollviewArr[j].gameObject.transform == null) continue;
							
							Transform dragscrollviewTr 	= dragscrollviewArr[j].gameObject.transform;
							Vector3   localScale		= dragscrollviewTr.localScale;
							Vector3   localPosition		= dragscrollviewTr.localPosition;
							
							// Each drag area's x scale and x position shrink by the same factor,
							// so they stay lined up with the clip region.
							localScale.x 		  /= divider;
							localPosition.x 	  /= divider;
							
							dragscrollviewTr.localPosition	= localPosition;
							dragscrollviewTr.localScale		= localScale;
						}
					}
					
				}else if(scrollview.movement == UIScrollView.Movement.Horizontal){
					// For horizontal scrolling, y and z get the root x (1/divider) and the item
					// parent gets divider on y and z. The clip centre y and height w, and each
					// drag area's y scale and y position, are multiplied by divider instead.
					Vector3 uiPanelScale		= new Vector3(1.0f, 1.0f / divider, 1.0f / divider);
					scrollviewTr.localScale 	= uiPanelScale;

					// 반대쪽에 값을 곱하는 ItemTr 처리..
					if(scrollviewTr.Find("scroll_view_item_parent") != null){
						scrollviewTr.Find("scroll_view_item_parent").localScale = new Vector3(1.0f, divider, divider);
					}
							
					if(panel != null){
						Vector4 clipRange 	= panel.clipRange;
						clipRange.y 	   *= divider;
						clipRange.w 	   *= divider;
						panel.clipRange 	= clipRange;
					}				
				
					if(dragscrollviewArr != null){
						for(int j=0; j<dragscrollviewArr.Length; ++j){
							if(dragscrollviewArr[j] == null) continue;
							if(dragscrollviewArr[j].gameObject == null) continue;
							if(dragscrollviewArr[j].gameObject.transform == null) continue;
						
							Transform dragscrollviewTr 	= dragscrollviewArr[j].gameObject.transform;
							Vector3   localScale		= dragscrollviewTr.localScale;
							Vector3   localPosition		= dragscrollviewTr.localPosition;
							
							localScale.y 		  *= divider;
							localPosition.y 	  *= divider;
							
							dragscrollviewTr.localPosition	= localPosition;
							dragscrollviewTr.localScale		= localScale;
						}
					}
				}
			}

			// This runs whether or not the root was scaled: every horizontal panel's clip height w
			// is multiplied by 3 on each call.
			if(panel != null && scrollview.movement == UIScrollView.Movement.Horizontal){
				Vector4 clipRange 	= panel.clipRange;
				clipRange.w 	   *= 3.0f;
				panel.clipRange 	= clipRange;
			}
		}
	}
	
	/// <summary>
	/// Shows one prize inside a prefab with optional children named Cash, Item, Picture,
	/// Picture_Pack and Card. It first sets which children are visible, then writes the name and
	/// count labels, then fills the content of the first matching branch in the order cash, item,
	/// picture, hero pack, card.
	/// </summary>
	public static void SetPrize(GameObject prizeGo, CommonPrize prize){
		bool showCard		= (prize.Type == CommonPrize.CommonType.Card);
		// This relies on enum order: every type numbered 7 or below, except Card, uses the Cash
		// layout. Types above 4 in that range get a "stat_" icon below.
		bool showCash		= !showCard && (int)prize.Type <= 7;
		bool showEtc		= (prize.Type == CommonPrize.CommonType.Etc);
		bool showItem		= (prize.IsItem);
		bool showPicture	= (prize.IsPicture);
		bool showHeroPack	= (prize.Type == CommonPrize.CommonType.Heropack);
		// Visibility is set separately for each child, so a type can make more than one child
		// visible, but only the first matching branch further down fills in content.
		if(prizeGo.transform.Find("Cash") != null)
			prizeGo.transform.Find("Cash").gameObject.SetActive(showCash);
		if(prizeGo.transform.Find("Item") != null)
			prizeGo.transform.Find("Item").gameObject.SetActive(showItem);
		if(prizeGo.transform.Find("Picture") != null)
			prizeGo.transform.Find("Picture").gameObject.SetActive(showPicture);
		if(prizeGo.transform.Find("Picture_Pack") != null)
			prizeGo.transform.Find("Picture_Pack").gameObject.SetActive(showHeroPack);
		if(prizeGo.transform.Find("Card") != null)
			prizeGo.transform.Find("Card").gameObject.SetActive(showCard);
		if(prizeGo.transform.Find("Label_Name") != null){
			string name	= string.Empty;
			
			if(prize.Type == CommonPrize.CommonType.Gold){
				name	= string.Format("{0} {1}", TextMacro.TextUI.Text_금화, Util.GetComma(prize.Param1));
			}
			else if(prize.Type == CommonPrize.CommonType.Silver){
				name	= string.Format("{0} {1}", TextMacro.TextUI.Text_은화, Util.GetComma(prize.Param1));
			}
			else if(prize.Type == CommonPrize.CommonType.Food){
				name	= string.Format("{0} {1}", TextMacro.TextUI.Text_식량, Util.GetComma(prize.Param1));
			}
			else if(prize.Type == CommonPrize.CommonType.Fpoint){
				name	= string.Format("{0} {1}", TextMacro.TextUI.Text_우정포인트, Util.GetComma(prize.Param1));
			}
			else if(prize.Type == CommonPrize.CommonType.Cherry){
				name	= CherryUtil.GetStrValue(CherryUtil.GetCherryTypeName(prize.Param1), "title");
				name	= string.Format("{0} ×{1}", name, Util.GetComma(prize.Param2));
			}		
			else if(prize.Type == CommonPrize.CommonType.Pic_Fixed){
				name	= string.Format("{0} {1}", TableData.GetStr("db_hero", prize.Param1.ToString(), "name"), TextMacro.TextUI.Text_그림);
			}
			else if(CommonPrize.CommonType.Pic_Ran <= prize.Type
			        && prize.Type <= CommonPrize.CommonType.Pic_S){
				// This relies on enum order: every type from Pic_Ran to Pic_S shares one
				// random-picture name. Items from Item_Ran to Item_신물장신구 do the same below.
				name	= TextMacro.TextUI.Text_랜덤그림;
			}
			else if(prize.Type == CommonPrize.CommonType.Item_Fixed){
				name	= ItemUtil.GetStrValue(prize.Param1.ToString(), ItemUtil.DbAtrbBase.name);
			}
			else if(CommonPrize.CommonType.Item_Ran <= prize.Type
			        && prize.Type <= CommonPrize.CommonType.Item_신물장신구){
				name	= TextMacro.TextUI.Text_랜덤아이템;
			}
			
			UILabel label 		= prizeGo.transform.Find("Label_Name").GetComponent<UILabel>();
			label.text	= name;			
		}		
		if(prizeGo.transform.Find("Label_Count") != null){
			string count	= string.Empty;
			
			if((int)prize.Type <= 4){	// gold ~ fpoint 
				count	= prize.Param1.ToString();
			}
			
			UILabel label 		= prizeGo.transform.Find("Label_Count").GetComponent<UILabel>();
			label.text	= count;			
		}
	
		// The checks below run in order, so a prize that counts as cash is never filled as an item
		// or picture even when IsItem or IsPicture is true.
		if(showCash){
			UISprite spr_icon	= prizeGo.transform.Find("Cash/Sprite_Icon").GetComponent<UISprite>();
			string iconName		= string.Empty;

			if(prize.Type == CommonPrize.CommonType.Gold){
				iconName	= "icon_goldcoin";
			}
			else if(prize.Type == CommonPrize.CommonType.Silver){
				iconName	= "icon_silvercoin";
			}
			else if(prize.Type == CommonPrize.CommonType.Food){
				iconName	= "icon_food";
			}
			else if(prize.Type == CommonPrize.CommonType.Fpoint){
				iconName	= "icon_fspoint";
			}
			else{
				// Cash types other than the four named ones use Param1 as a stat number, e.g.
				// Param1 3 gives the sprite "stat_3".
				iconName	= string.Format("stat_{0}", prize.Param1);
			}

			spr_icon.spriteName	= iconName;
			
			if(prizeGo.transform.Find("Cash/Bonus") != null){
				// The bonus badge shows only for Gold, Silver or Food with Param2 > 0. Its label
				// text is still written as "+Param2" when the badge is hidden.
				bool showBonus		= ((prize.Type == CommonPrize.CommonType.Gold
				                        || prize.Type == CommonPrize.CommonType.Silver
				                        || prize.Type == CommonPrize.CommonType.Food)
				                     && prize.Param2 > 0);
					
				prizeGo.transform.Find("Cash/Bonus").gameObject.SetActive(showBonus);
				prizeGo.transform.Find("Cash/Bonus/Label").GetComponent<UILabel>().text = string.Format("+{0}", Util.GetComma(prize.Param2));
			}
		}
		else if(showItem){
			UISprite spr_grade	= prizeGo.transform.Find("Item/Sprite_Grade").GetComponent<UISprite>();
			UISprite spr_frame	= prizeGo.transform.Find("Item/Sprite_Frame").GetComponent<UISprite>();
			UITexture texture	= prizeGo.transform.Find("Item/Texture_Item").GetComponent<UITexture>();
			// For a fixed item, Param1 is the item code, which sets the grade sprite, the slot
			// frame, the icon and the required-level label.
			if(prize.Type == CommonPrize.CommonType.Item_Fixed){
				string gradeName 		= ItemUtil.GetItemGradeSpriteName((uint)prize.Param1, 0);
				string frameName 		= ItemUtil.GetItemGradeSlotName((uint)prize.Param1);
				
				spr_grade.spriteName	= gradeName;
				spr_frame.spriteName	= frameName;
				ItemUtil.SetItemIconFromCode(texture, prize.Param1.ToString());
				
				// 비의뢰물일때
				if(prizeGo.transform.Find("Item/Sprite_unknown") != null){
					prizeGo.transform.Find("Item/Sprite_unknown").gameObject.SetActive(false);
				}
				if(prizeGo.transform.Find("Item/Label_ReqLevel") != null){
					prizeGo.transform.Find("Item/Label_ReqLevel").GetComponent<UILabel>().text = string.Format("Lv {0}", ItemUtil.GetIntValue(prize.Param1.ToString(), ItemUtil.DbAtrbBase.reqLv));
				}
				if(prizeGo.transform.Find("Item/Sprite_Level_Bg") != null){
					prizeGo.transform.Find("Item/Sprite_Level_Bg").gameObject.SetActive(true);
				}
			}
			else{
				// A random item gets the generic grade and frame sprites, with the unknown marker
				// on. The icon comes from Param1 as an item type, or is unloaded when Param1 is 0.
				spr_grade.spriteName= "grade";
				spr_frame.spriteName= "itemSlot_0";
				if(prize.Param1 != 0){
					ItemUtil.SetItemIconFromType(texture, prize.Param1);
					
					if(prizeGo.transform.Find("Item/Sprite_unknown") != null){
						prizeGo.transform.Find("Item/Sprite_unknown").gameObject.SetActive(true);
					}
				}
				else{
					ItemUtil.UnloadItemIcon(texture);
					if(prizeGo.transform.Find("Item/Sprite_unknown") != null){
						prizeGo.transform.Find("Item/Sprite_unknown").gameObject.SetActive(true);
					}
				}
				if(prizeGo.transform.Find("Item/Label_ReqLevel") != null){
					prizeGo.transform.Find("Item/Label_ReqLevel").GetComponent<UILabel>().text = string.Empty;
				}
				if(prizeGo.transform.Find("Item/Sprite_Level_Bg") != null){
					prizeGo.transform.Find("Item/Sprite_Level_Bg").gameObject.SetActive(false);
				}
			}
		}
		else if(showPicture){
			UITexture texture	= null;		
			if(prizeGo.transform.Find("Picture/Texture_Thumb") != null){
				texture	= prizeGo.transform.Find("Picture/Texture_Thumb").GetComponent<UITexture>();
			}
			
			if(prize.Type == CommonPrize.CommonType.Pic_Fixed){
				// When Param2 is 0, the picture code falls back to Param1. This writes into
				// prize.Param2 itself.
				if(prize.Param2 == 0){
					prize.Param2	= prize.Param1;
				}					
				
				if(texture != null){
					// If there is a Texture_Thumb child, only the thumbnail is set. Otherwise the
					// whole Picture subtree is filled by SetPictureUI.
					Util.SetHeroThumb(texture, Util.GetHeroPersonCode((uint)prize.Param2), 0, true, UIDrawCall.Clipping.AlphaClip);
				}
				else{
					SetPictureUI(prizeGo.transform.Find("Picture").gameObject, prize.Param2);
				}
			}
			else{
			}
		}
		else if(showHeroPack){
			UISprite spr_pic	= null;
			if(prizeGo.transform.Find("Picture_Pack/Sprite_Pic") != null){
				spr_pic	= prizeGo.transform.Find("Picture_Pack/Sprite_Pic").GetComponent<UISprite>();			
			}
			
			if(spr_pic != null){
				// The hero-pack sprite name comes straight from Param1, e.g. 5 gives "img_pic5".
				spr_pic.spriteName = string.Format("img_pic{0}", prize.Param1);
			}		
		}
		else if(showCard){
			UISprite spr_card	= prizeGo.transform.Find("Card/Sprite_Card").GetComponent<UISprite>();
			UILabel lbl_name	= prizeGo.transform.Find("Card/Label_Name").GetComponent<UILabel>();
			UILabel lbl_summon	= prizeGo.transform.Find("Card/Label_Text").GetComponent<UILabel>();

			// The "000" format pads the code to three digits, so 7 gives "card_007".
			spr_card.spriteName	= string.Format("card_{0:000}", prize.Param1);
			lbl_name.text		= CardUtil.GetCardName((uint)prize.Param1);
			lbl_summon.text		= CardUtil.GetCardDesc((uint)prize.Param1);
		}
		else if(showEtc){
		}
	}

	// 비교용 Text 얻어오기
	public static string GetInterval(string str1, string str2)
	{
		// Both strings are parsed as int, and a non-numeric string throws FormatException. "12"
		// and "9" give "(+3)", and equal values give an empty string.
		string str = string.Empty;
		if(System.Convert.ToInt32(str1) != System.Convert.ToInt32(str2))
			str = string.Format("(+{0})", System.Convert.ToInt32(str1) - System.Convert.ToInt32(str2));
		return str;
	}

	/// <summary>
	/// Fills a hero picture slot from the hero table by code. Children that are missing are
	/// skipped. The class sprite and thumbnail are switched on, which undoes SetGradePictureUI
	/// hiding them on a reused slot.
	/// </summary>
	public static void SetPictureUI(GameObject go, int code){
		UILabel lbl_name  	= null;	
		UILabel lbl_count	= null;
		UISprite spr_class 	= null;
		UISprite spr_grade 	= null;
		UISprite spr_bg    	= null;
		UITexture tex_thumb    	= null;
		
		if(go.transform.FindChild("Label_Name") != null){lbl_name 	   = go.transform.FindChild("Label_Name").GetComponent<UILabel>();}
		if(go.transform.Find("Count/Label_Count") != null){lbl_count   = go.transform.Find("Count/Label_Count").GetComponent<UILabel>();}

		Transform sprClassTr	= go.transform.Find("Sprite_Class");
		if(sprClassTr != null){
			sprClassTr.gameObject.SetActive(true);
			spr_class 				= sprClassTr.GetComponent<UISprite>();
		}	
		if(go.transform.Find("Sprite_Grade") != null){spr_grade = go.transform.Find("Sprite_Grade").GetComponent<UISprite>();}
		if(go.transform.Find("Sprite_Bg") != null){spr_bg    = go.transform.Find("Sprite_Bg").GetComponent<UISprite>();}
		
		Transform texThumbTr	= go.transform.Find("Sprite_Thumb");
		if(texThumbTr != null){
			texThumbTr.gameObject.SetActive(true);
			tex_thumb				= texThumbTr.GetComponent<UITexture>();
		}	
		
		// SetData
		string hero_name 		= string.Format("{0}", TableData.GetStr("db_hero", code.ToString(), "name"));
		string hero_class		= Util.GetHeroClassSpriteName(TableData.GetInt("db_hero", code.ToString(), "class"));
		string hero_face 		= string.Format("heropic{0}", Util.GetThreeFiguresHeroPersonCodeStr((uint)code));
		// The grade is shifted down by one before it is used in the sprite names "grade_{n}" and
		// "picture_bg{n}", so grade 3 uses "grade_2".
		int hero_grade			= Util.GetHeroGrade(code) - 1;

		int get_count			= GameData._pictureData.GetCount(code, false);

		// Data 표시
		if(lbl_name != null){
			Vector3 newPos = lbl_name.transform.localPosition;
			// The name label's x position is set to 16 here, and SetGradePictureUI sets it to 0,
			// so each call sets the layout it needs.
			newPos.x = 16;
			lbl_name.transform.localPosition = newPos;
			lbl_name.text			= hero_name;
		}		
		if(lbl_count != null){
			lbl_count.text			= string.Format("x{0}", get_count);
		}
		if(spr_class != null){
			spr_class.spriteName 	= hero_class;
		}
		if(spr_grade != null){
			spr_grade.spriteName 	= string.Format("grade_{0}", hero_grade);
		}
		if(spr_bg != null){
			spr_bg.spriteName 		= string.Format("picture_bg{0}", hero_grade);
		}
		if(tex_thumb != null){
			Util.SetHeroPicture(tex_thumb, hero_face, UIDrawCall.Clipping.SoftClip);
		}
		if(go.transform.Find("Count") != null){
			// The count badge shows only when the player owns at least one copy of this picture.
			go.transform.Find("Count").gameObject.SetActive((get_count>0));
		}
	}
	
	/// <summary>
	/// Fills the same slot layout for a grade-up picture. It hides the class sprite and thumbnail,
	/// uses one shared name from db_text_ui, and takes the owned count from _gradePicList.
	/// </summary>
	public static void SetGradePictureUI(GameObject go, int grade){
		UILabel lbl_name  	= null;	
		UILabel lbl_count	= null;
		UISprite spr_grade 	= null;
		UISprite spr_bg    	= null;
		
		if(go.transform.FindChild("Label_Name") != null){lbl_name 	   = go.transform.FindChild("Label_Name").GetComponent<UILabel>();}
		if(go.transform.Find("Count/Label_Count") != null){lbl_count   = go.transform.Find("Count/Label_Count").GetComponent<UILabel>();}

		Transform sprClassTr	= go.transform.Find("Sprite_Class");
		if(sprClassTr != null){
			sprClassTr.gameObject.SetActive(false);
		}	
		if(go.transform.Find("Sprite_Grade") != null){spr_grade = go.transform.Find("Sprite_Grade").GetComponent<UISprite>();}
		if(go.transform.Find("Sprite_Bg") != null){spr_bg    = go.transform.Find("Sprite_Bg").GetComponent<UISprite>();}
		
		Transform texThumbTr	= go.transform.Find("Sprite_Thumb");
		if(texThumbTr != null){
			texThumbTr.gameObject.SetActive(false);
		}	
		
		// SetData
		string grade_name		= TableData.GetStr("db_text_ui", "hero_gradeup_picture", "text");
		
		int get_count			= 0;
		// The count comes from the first entry whose key id equals grade as a string, and stays 0
		// if there is no match.
		foreach( KeyValuePair<PictureData.HeroPic , int> hpic in GameData._pictureData._gradePicList  ){
			if(hpic.Key.id == grade.ToString()){
				get_count = hpic.Value;
				break;
			}
		}

		// Data 표시
		if(lbl_name != null){
			Vector3 newPos = lbl_name.transform.localPosition;
			newPos.x = 0;
			lbl_name.transform.localPosition = newPos;
			lbl_name.text			= grade_name;
		}		
		if(lbl_count != null){
			lbl_count.text			= string.Format("x{0}", get_count);
		}
		if(spr_grade != null){
			// Also shifts the grade down by one, but uses "gradeUp_" and "picture_bg_" with an
			// underscore, so grade 3 gives "gradeUp_2" and "picture_bg_2".
			spr_grade.spriteName 	= string.Format("gradeUp_{0}", grade - 1);
		}
		if(spr_bg != null){
			spr_bg.spriteName 		= string.Format("picture_bg_{0}", grade - 1);
		}
		if(go.transform.Find("Count") != null){
			go.transform.Find("Count").gameObject.SetActive((get_count>0));
		}
	}	
	
	public static void SetSkillInfo(GameObject skillInfoGo, uint skillCode, string skillicon)
	{
		// Every child whose name contains "Range_" is hidden first, so a range from an earlier
		// skill never stays visible.
		for(int i = 0;i < skillInfoGo.transform.childCount; i++)
		{
			if(skillInfoGo.transform.GetChild(i).name.Contains("Range_"))
				skillInfoGo.transform.GetChild(i).gameObject.SetActive(false);
		
		}

		// A skill code of 0 hides the whole panel. Any other code needs every named child below to
		// exist, since the lookups are not null-checked.
		if(skillCode != 0)
		{	
			string type = TableData.GetStr("db_skill", skillCode.ToString(), "type");
			UILabel typeL = skillInfoGo.transform.Find("Label_SkillType_L").GetComponent<UILabel>();
			UILabel typeA = skillInfoGo.transform.Find("Label_SkillType_A").GetComponent<UILabel>();

			// Only the label for the current kind is visible: "Leader" uses the _L label, and
			// every other type uses the _A label.
			typeL.gameObject.SetActive(type == "Leader");
			typeA.gameObject.SetActive(type != "Leader");

			UISprite skillBg 		= skillInfoGo.transform.Find("Sprite_SkillInfo_Bg").GetComponent<UISprite>();
			UITexture skillIcon 		= skillInfoGo.transform.Find("Sprite_Icon").GetComponent<UITexture>();

			UILabel skillName		= skillInfoGo.transform.Find("Label_SkillName").GetComponent<UILabel>();
			UILabel skillDesc		= skillInfoGo.transform.Find("Label_SkillDesc").GetComponent<UILabel>();

			skillName.text 			= TableData.GetStr("db_skill", skillCode.ToString(), "name");
			skillDesc.text 			= BattleUi.MakeNGUIColorText(TableData.GetStr("db_skill", skillCode.ToString(), "desc"));
			
			Util.SetSkillIcon(skillIcon, skillicon);
			
			if(type == "Leader"){
				typeL.text				= type;
			}
			else if(type != "Leader"){
				typeA.text				= type;		
			}

			string skillRange = GetSkillRange(skillCode.ToString());

			GameObject rangeGo = null;
			// An empty range or "0" shows no range child. Any other value shows the child named
			// "Range_" plus that value, e.g. "Range_000001".
			if(skillRange != string.Empty && skillRange != "0"){
				rangeGo = skillInfoGo.transform.Find(string.Format("Range_{0}",skillRange)).gameObject;
			}
			if(rangeGo != null)
				rangeGo.SetActive (true);

			skillInfoGo.SetActive(true);
		}
		else{
			skillInfoGo.SetActive(false);
		}
	}
	// 지울까 하다가 혹시 몰라서 이름 바꿔서 남겨둠..
	static private string GetSkillRange(string skillCode)
	{
		// Reads the range and target columns for this skill. The only change it makes is the
		// special case below, and otherwise it returns the table value as is.
		string skillRange 	= TableData.GetStr("db_skill", skillCode.ToString(), "skill_range");
		string target 		= TableData.GetStr("db_skill", skillCode.ToString(), "target");

		// Range는 1인데 아무것도 표시 안되는 거 처리
		if( skillRange == "0" && target == "target" )
			skillRange = "000001";

		return skillRange;
	}

	public static void SetPolishInfo(GameObject polishGo, uint itemId){
		// Looks up the item by id through GameData.GetEqItemData and passes its polish list to the
		// list overload.
		List<Polish> polishList	= GameData.GetEqItemData(itemId).GetPolish();
		SetPolishInfo(polishGo, polishList);
	}
	public static void SetPolishInfo(GameObject polishGo, List<Polish> polishList){
		// The polish panel is visible only when the list has entries. The midpoint of Option_0 and
		// Option_1 is taken before anything moves, and it is read even for an empty list, so both
		// children have to exist.
		polishGo.SetActive(polishList.Count > 0);
		Vector3 centerPos = (polishGo.transform.Find("Option_0").localPosition + polishGo.transform.Find("Option_1").localPosition)/2;
		if(polishList.Count > 0){
			if(polishList.Count == 1){	//폴리시 개수 1개
				polishGo.transform.Find("Option_0").gameObject.SetActive(true);
				polishGo.transform.Find("Option_1").gameObject.SetActive(false);

				string options		= string.Format("{0} +{1}",
				                                           ItemUtil.GetAtrbTypeName((ItemUtil.Atrb)polishList[0].Type),
				                                           polishList[0].Value);
				// Attribute types from 일반적중 (hit%) upward are rates, so they get a trailing "%".
				if(polishList[0].Type >= (int)ItemUtil.Atrb.일반적중){
					// For example, a rate attribute with value 5 reads "<name> +5%".
					options				= string.Format("{0}%", options);
				}
				
				// 폴리시 색
				options				= SetPolishColor(options, polishList[0].Grade);
				
				// 폴리시 소켓 개수가 1개 일때
				polishGo.transform.Find("Option_0/Label_Option").GetComponent<UILabel>().text = options;
				// With one polish, Option_0 keeps its x but moves to y = 0 and z = 0, so the
				// single line sits vertically centred.
				polishGo.transform.Find("Option_0").localPosition	= new Vector3(polishGo.transform.Find("Option_0").localPosition.x,0,0);
			}
			else if(polishList.Count == 2){	//폴리시 개수 2개
				// Lists with more than two entries match neither branch, and the option children
				// keep what they already showed.
				for(int i=0; i<polishList.Count; ++i){
					string optionUiName	= string.Format("Option_{0}", i);
					polishGo.transform.Find(optionUiName).gameObject.SetActive(true);

					string options		= string.Format("{0} +{1}",
					                                           ItemUtil.GetAtrbTypeName((ItemUtil.Atrb)polishList[i].Type),
					                                           polishList[i].Value);
					if(polishList[i].Type >= (int)ItemUtil.Atrb.일반적중){
						options				= string.Format("{0}%", options);
					}
					
					// 폴리시 색
					options				= SetPolishColor(options, polishList[i].Grade);
					
					// 폴리시 소켓 개수가 2개 일때			
					polishGo.transform.Find(string.Format("{0}/Label_Option",optionUiName)).GetComponent<UILabel>().text = options;
					
					Vector3 optionPos = centerPos;
					// (-1)^i places Option_0 at y = +15.5 and Option_1 at y = -15.5, both at the
					// midpoint's x and z.
					optionPos.y = Mathf.Pow(-1,i)*15.5f;
					
					polishGo.transform.Find(optionUiName).localPosition	= optionPos;
				}
			}
		}
	}
	
	/// <summary>
	/// Builds 0 to 2 polish entries from the attributes pol1_* and pol2_*. A slot is read only when
	/// its _type attribute exists, and then its _value and _grade are parsed as int.
	/// </summary>
	public static List<Polish> GetPolishDataFromXml(XmlNode itemNode)
	{
		List<Polish> polishList = new List<Polish>();	
		if(itemNode.Attributes["pol1_type"] != null)
		{
			Polish pol1		= new Polish();
			pol1.Type 		= Convert.ToInt32(itemNode.Attributes["pol1_type"].Value);
			pol1.Value		= Convert.ToInt32(itemNode.Attributes["pol1_value"].Value);
			pol1.Grade		= Convert.ToInt32(itemNode.Attributes["pol1_grade"].Value);
			polishList.Add(pol1);
		}
		// Slot 2 is independent of slot 1. If only pol2 is present, it becomes index 0 and shows
		// as Option_0.
		if(itemNode.Attributes["pol2_type"] != null)
		{
			Polish pol2		= new Polish();
			pol2.Type 		= Convert.ToInt32(itemNode.Attributes["pol2_type"].Value);
			pol2.Value		= Convert.ToInt32(itemNode.Attributes["pol2_value"].Value);
			pol2.Grade		= Convert.ToInt32(itemNode.Attributes["pol2_grade"].Value);
			polishList.Add(pol2);
		}
		return polishList;
	}

	/// <summary>
	/// Wraps the text in an NGUI colour tag chosen by grade 2–5 and ends with [ffffff] so that
	/// following text is not tinted. Any other grade, including 0 and 1, gets [ffffff] at both
	/// ends.
	/// </summary>
	public static string SetPolishColor(string option, int polish_grade){
		string returnStr = option;
		
		switch(polish_grade){
		case 2 :
			returnStr = string.Format("[66cc66]{0}[ffffff]", option);
			break;
		case 3 :
			returnStr = string.Format("[3366cc]{0}[ffffff]", option);
			break;
		case 4 :
			returnStr = string.Format("[b767fb]{0}[ffffff]", option);
			break;
		case 5 :
			returnStr = string.Format("[e19d0b]{0}[ffffff]", option);
			break;
		default :
			returnStr = string.Format("[ffffff]{0}[ffffff]", option);
			break;
		}
		return returnStr;
	}
	
	/// <summary>
	/// Uses the same tags as SetPolishColor, chosen by required-level band: 10–19 like grade 2,
	/// 20–29 like grade 3, 30–39 like grade 4 and 40–50 like grade 5. A level of 35 gets the
	/// grade-4 tag. Levels below 10 or above 50 are returned unchanged, with no tag.
	/// </summary>
	public static string SetMaxPolishColor(string option, int item_reqLv){
		string returnStr = option;
		
		if(item_reqLv >= 40 && item_reqLv <= 50){
			returnStr = string.Format("[e19d0b]{0}[ffffff]", option);
		}
		else if(item_reqLv >= 30 && item_reqLv <= 39){
			returnStr = string.Format("[b767fb]{0}[ffffff]", option);
		}
		else if(item_reqLv >= 20 && item_reqLv <= 29){
			returnStr = string.Format("[3366cc]{0}[ffffff]", option);
		}
		else if(item_reqLv >= 10 && item_reqLv <= 19){
			returnStr = string.Format("[66cc66]{0}[ffffff]", option);
		}

		return returnStr;
	}
}
