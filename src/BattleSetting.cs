/*
 * Holds battle timing, speed and color settings as static fields whose initial values act as
 * defaults. Init then overwrites the non-const ones from an XML text asset. Init must run once
 * before IsBluntHitHero, because that method queries the XML document Init keeps in a static
 * field. Numbers are parsed with the invariant culture and colors from comma-separated RGBA
 * strings. A missing element or attribute makes Init throw rather than keep the default.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Globalization;
using System.Collections.Generic;

public class BattleSetting
{
	public BattleSetting() {
	}
		/// <summary>
		/// Stays null until Init loads it; IsBluntHitHero reads it later, so calling that method
		/// before Init dereferences null.
		/// </summary>
		static public XmlDocument _battleSettingDoc = null ;
			
	//
	// ヒーロー動作
	//
	public const float kHitMoveDur = 0.15f ;						// ヒット時に攻撃側に戻る時間
	/// <summary>
	/// Static rather than const because Init replaces it with the hero_action move_dur attribute;
	/// the const durations around it are fixed at compile time and ignore the XML.
	/// </summary>
	public static float kHeroActPartMoveDur = 0.3f ;				// ヒーロー動作chipの移動にかける時間
	
	public const float kDamageExShowTime = 0.5f ;					// ダメージ後に画面に表示しておく時間
	
	public const float kHeroActPartTurnStartDur = 0.2f ;			// ターン開始から個々の動作を始めるまでの時間
	public const float kHeroActPartHighlightMovableCellDur = 0.3f ;
	public const float kHeroActPartHighlightMovePathCellDur = 0.3f ;
	public const float kHeroActPartHighlightTargetableCellDur = 0.5f ;
	public const float kHeroActPartHighlightTargetDur = 0.5f ;
		
	//
	// ヒーロー動作表示色
	//
	static public Color kMoveCellColor = new Color(0, 0.2f, 1, 1) ;						// 移動可能地点
	static public Color kAtackableCellColor = new Color(0.3f, 0.3f, 0.3f, 1) ;	// 攻撃範囲
	static public Color kSelectedTargetCellColor  = new Color(1, 0, 0, 1) ;				// ヒーローが選択した対象
	static public Color kSkillRangeCellColor = new Color(0.6f, 0, 0, 1) ;				// 技の効果範囲
	static public Color kSelectedTargetCellColor_Supporter  = Color.white ;				// サポーターが選択した対象
	static public Color kDarkForManualSelectionColor = new Color(0.25f, 0.25f, 0.25f, 1) ;	// マニュアルバトルの行動選択中

	//
	// プレイ速度
	// 
	static public double kNormalPlayTimeScale = 1.0 ;
	/// <summary>
	/// Taken as-is from the fast_play element's text attribute, separately from the numeric rate
	/// parsed from the same element.
	/// </summary>
	static public string kAutoFastPlayTimeText = "2" ;
	static public double kAutoFastPlayTimeScale = 2.0 ;
	static public float kBattlePreparePreSpaceTime = 1.0f ;
	static public float kBattlePreparePostSpaceTime = 1.0f ;
	static public float kBattlePrepareAppearGapTime = 0.1f ;
	static public float kBattlePrepareZRecoverTime = 0.2f ;
	static public float kBattlePrepareUI_StartFight_modTime = 0.0f ;
	
	//
	// 技演出
	//
	static public float kSkillStartFxActHeroModelScale = 1.155f ;	// 技演出の際の演技ヘロー立ち絵の拡大率
	static public float kSkillStartFxTimeScale = 0.5f ;				// 技演出の際の時間経過のスピード
	static public float kSkillStartFxDurSec = 0.5f ;				// 技演出の際の背景を暗転させている時間（秒）
	static public Color kSkillStartFxDarkColor = new Color(0.25f, 0.25f, 0.25f, 1) ;	// 技演出の際の背景色
	
	//
	// 初期化
	//
	public static void Init()
	{
		// ロード
		// ===============================
		Util.Assert(_battleSettingDoc == null, string.Empty) ;
		// If the load yields no TextAsset, the as cast gives null and reading text on the next
		// line throws.
		TextAsset rscTextAsset = ResourcesBundle.Load("BattleSetting", typeof(TextAsset)) as TextAsset;
		_battleSettingDoc = new XmlDocument() ;
		_battleSettingDoc.LoadXml(rscTextAsset.text) ;
		
		//
		// 読み取り
		//
		XmlNode battleSettingNode = _battleSettingDoc.DocumentElement ;
		
		// The element indexer and Attributes[...] both return null for an absent name, so any
		// missing setting throws NullReferenceException here. InvariantCulture makes "0.5" parse
		// as one half even on machines whose locale uses a comma decimal separator.
		kNormalPlayTimeScale = Convert.ToDouble(battleSettingNode["normal_play"].Attributes["rate"].Value, CultureInfo.InvariantCulture) ;
		kAutoFastPlayTimeText = battleSettingNode["fast_play"].Attributes["text"].Value ;
		kAutoFastPlayTimeScale = Convert.ToDouble(battleSettingNode["fast_play"].Attributes["rate"].Value, CultureInfo.InvariantCulture) ;
		
		XmlNode battlePrepareNode = battleSettingNode["battle_prepare"] ;
		kBattlePreparePreSpaceTime = Convert.ToSingle(battlePrepareNode.Attributes["pre_space_time"].Value, CultureInfo.InvariantCulture) ;
		kBattlePreparePostSpaceTime = Convert.ToSingle(battlePrepareNode.Attributes["post_space_time"].Value, CultureInfo.InvariantCulture) ;
		kBattlePrepareAppearGapTime = Convert.ToSingle(battlePrepareNode.Attributes["hero_appear_gap_time"].Value, CultureInfo.InvariantCulture) ;
		kBattlePrepareZRecoverTime = Convert.ToSingle(battlePrepareNode.Attributes["hero_z_recover_time"].Value, CultureInfo.InvariantCulture) ;
		kBattlePrepareUI_StartFight_modTime = Convert.ToSingle(battlePrepareNode.Attributes["ui_start_fight_mod_time"].Value, CultureInfo.InvariantCulture) ;
	
		kSkillStartFxActHeroModelScale = Convert.ToSingle(battleSettingNode["skill_start_fx"].Attributes["act_hero_model_scale"].Value, CultureInfo.InvariantCulture) ;
		kSkillStartFxTimeScale = Convert.ToSingle(battleSettingNode["skill_start_fx"].Attributes["time_scale"].Value, CultureInfo.InvariantCulture) ;
		kSkillStartFxDurSec = Convert.ToSingle(battleSettingNode["skill_start_fx"].Attributes["dur_sec"].Value, CultureInfo.InvariantCulture) ;
		// The attribute name must match the XML spelling exactly; a value such as
		// "0.25,0.25,0.25,1" gives the same dark gray as the compiled default.
		kSkillStartFxDarkColor = ConvertToColor(battleSettingNode["skill_start_fx"].Attributes["dart_color_rgba"].Value) ;
		
		//
		// 色
		// ==============================

		// ヒーロー動作表示色
		kMoveCellColor = ConvertToColor(battleSettingNode["move_cell_color"].Attributes["rgba"].Value) ;
		kAtackableCellColor = ConvertToColor(battleSettingNode["attack_range_cell_color"].Attributes["rgba"].Value) ;
		kSelectedTargetCellColor = ConvertToColor(battleSettingNode["target_cell_color"].Attributes["rgba"].Value) ;
		kSkillRangeCellColor = ConvertToColor(battleSettingNode["skill_range_cell_color"].Attributes["rgba"].Value) ;
		kSelectedTargetCellColor_Supporter = ConvertToColor(battleSettingNode["supporter_target_cell_color"].Attributes["rgba"].Value) ;
		kDarkForManualSelectionColor = ConvertToColor(battleSettingNode["manual_battle_action_selection_dart_color"].Attributes["rgba"].Value) ;
		
		//
		// ヒーロー動作
		//
		kHeroActPartMoveDur = Convert.ToSingle(battleSettingNode["hero_action"].Attributes["move_dur"].Value, CultureInfo.InvariantCulture) ;
	}
	
	// ===============================================
	private static Color ConvertToColor(string rgba)
	{
		// Expects r,g,b,a in that order on Unity's 0-1 scale, so "1,0,0,1" yields opaque red;
		// extra parts are ignored and fewer than four throw when strList is indexed.
		List<string> strList = Util.Split(rgba, ",") ;
		return new Color(
			Convert.ToSingle(strList[0], CultureInfo.InvariantCulture),
			Convert.ToSingle(strList[1], CultureInfo.InvariantCulture),
			Convert.ToSingle(strList[2], CultureInfo.InvariantCulture),
			Convert.ToSingle(strList[3], CultureInfo.InvariantCulture)
		) ;
	}
	
	// ===============================================
	public static bool IsBluntHitHero(uint heroPersonCode)
	{
		XmlNode battleSettingNode = _battleSettingDoc.DocumentElement ;
		// The XPath is relative to the root element: for code 42 it reads
		// ./blunt_hit_hero_list/hero[@person_code='42']. The result is true exactly when some
		// listed hero element has that person_code. A uint formats as plain digits, so the quoted
		// value needs no escaping.
		XmlNode node = battleSettingNode.SelectSingleNode(string.Format("./blunt_hit_hero_list/hero[@person_code='{0}']", heroPersonCode)) ;
		if(node != null) return true ;
		return false ;
	}
}
