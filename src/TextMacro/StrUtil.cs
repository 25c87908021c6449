/*
 * Supplies display text. StrUtil maps class types and friendship levels to fixed Korean labels,
 * and TextUI exposes named properties that each read one key's "text" column from the db_text_ui
 * table. Unknown input to the StrUtil methods fails an assertion and yields an empty string.
 * TextUI properties look the value up on every read and keep nothing.
 */
using UnityEngine;
using CsvSystem;


public class StrUtil
{
    /// <summary>
    /// Cases compare against CHARACTER_CLASS_TYPE values cast to int, so callers pass the enum's
    /// numeric value. These labels are hard-coded, unlike the table-driven class properties in
    /// TextUI.
    /// </summary>
    public static string GetClassName(int classType)
    {
        string s = string.Empty; ;
        switch (classType)
        {
            case (int)CHARACTER_CLASS_TYPE.KNIGHT:
                s = "기사";
                break;
            case (int)CHARACTER_CLASS_TYPE.ARCHER:
                s = "궁수";
                break;
            case (int)CHARACTER_CLASS_TYPE.SORCERER:
                s = "법사";
                break;
            case (int)CHARACTER_CLASS_TYPE.SUPPORT:
                s = "보조";
                break;
            default:
                Util.Assert(false, string.Empty);
                break;
        }
        return s;
	}
	
	/// <summary>
	/// Accepts levels 0 to 5 only, each mapped to one fixed label. Anything else, such as 6 or -1,
	/// fails the assertion and returns an empty string.
	/// </summary>
	public static string GetFriendshipLevelByname(int fsLevel)
	{
		string s = string.Empty;;
        switch (fsLevel)
        {
            case 0:
                s = "0임";
                break;
            case 1:
                s = "교류";
                break;
            case 2:
				s = "우방";
                break;
            case 3:
                s = "화친";
                break;
            case 4:
                s = "동맹";
                break;
            case 5:
                s = "혈맹";
                break;
			default:
                Util.Assert(false, string.Empty);
				break;
        }
		return s;
	}
}

namespace TextMacro
{
    public class TextUI
    {
        /// <summary>
        /// Table name shared by every property below; each property passes a key and the column
        /// "text" to TableData.GetStr.
        /// </summary>
        private static string dbName = "db_text_ui";
        // db_popupString rows the shops use for these messages (ShopFoodPage: 53 buy, 36 not enough gold)
        public static class EnvetoryUi { public const int SilverBuyEnsure = 53, ScochStoneBuyEnsure = 53, GoldBuyEnsure = 36; }
        /// <summary>
        /// Feature and screen names, mostly under term_* keys; each getter does a fresh table
        /// lookup.
        /// </summary>
        public static string Text_영웅 { get { return TableData.GetStr(dbName, "term_hero", "text"); } }
        public static string Text_창고 { get { return TableData.GetStr(dbName, "term_stock", "text");} }
        public static string Text_그림 { get { return TableData.GetStr(dbName, "term_picture", "text"); } }
        public static string Text_진형 { get { return TableData.GetStr(dbName, "term_formation", "text"); } }
        public static string Text_도감 { get { return TableData.GetStr(dbName, "term_collection", "text"); } }
        public static string Text_파견 { get { return TableData.GetStr(dbName, "term_dispatch", "text"); } }
        public static string Text_투기장 { get { return TableData.GetStr(dbName,"term_arena","text"); } }
        public static string Text_상급투기장 { get { return TableData.GetStr(dbName, "advanced_pvp_text", "text"); } }
        public static string Text_모험 { get { return TableData.GetStr(dbName, "term_adventure", "text"); } }
        public static string Text_친구 { get { return TableData.GetStr(dbName, "term_friend", "text"); } }
        public static string Text_쪽지 { get { return TableData.GetStr(dbName, "term_mail", "text"); } }
        public static string Text_현상수배 { get { return TableData.GetStr(dbName, "term_wanted", "text"); } }
        public static string Text_모험선택{ get { return TableData.GetStr(dbName, "term_adventure_choice", "text"); } }
        public static string Text_모험준비{ get { return TableData.GetStr(dbName, "term_adventure_ready", "text"); } }
		public static string Text_테시아 { get { return TableData.GetStr(dbName, "thessia_page", "text"); } }
        public static string Text_원정 { get { return TableData.GetStr(dbName, "text_expedition", "text"); } }
        
        /// <summary>
        /// Shop names under shop_* keys, then item, marker, team and card terms.
        /// </summary>
        public static string Text_그림상점 { get { return TableData.GetStr(dbName, "shop_picture", "text"); } }
        public static string Text_상점 { get { return TableData.GetStr(dbName, "shop_cash", "text"); } }
        public static string Text_떠돌이상점 { get { return TableData.GetStr(dbName, "shop_gamble", "text"); } }
		public static string Text_대장간 { get { return TableData.GetStr(dbName, "shop_blacksmith", "text"); } }
		public static string Text_장비{ get { return TableData.GetStr(dbName, "term_item", "text"); } }
		public static string Text_마커{ get { return TableData.GetStr(dbName, "term_marker", "text"); } }
		public static string Text_부대{ get { return TableData.GetStr(dbName, "term_team", "text"); } }
		public static string Text_작전카드{ get { return TableData.GetStr(dbName, "term_tactical_card", "text"); } }
		public static string Text_랜덤그림{ get { return TableData.GetStr(dbName, "term_ran_picture", "text"); } }
		public static string Text_랜덤아이템{ get { return TableData.GetStr(dbName, "term_ran_item", "text"); } }
		

        /// <summary>
        /// Progression, resource and currency terms.
        /// </summary>
        public static string Text_경험치 { get { return TableData.GetStr(dbName, "term_experience", "text"); } }
        public static string Text_등급 { get { return TableData.GetStr(dbName, "term_grade", "text"); } }
        public static string Text_레벨 { get { return TableData.GetStr(dbName, "term_level", "text"); } }
        public static string Text_식량 { get { return TableData.GetStr(dbName, "term_food", "text"); } }
        public static string Text_금화 { get { return TableData.GetStr(dbName, "term_gold", "text"); } }
        public static string Text_은화 { get { return TableData.GetStr(dbName, "term_silver", "text"); } }
        public static string Text_리더 { get { return TableData.GetStr(dbName, "term_leader", "text"); } }
        public static string Text_우정포인트 { get { return TableData.GetStr(dbName, "term_friend_point", "text"); } }
        public static string Text_연마석 { get { return TableData.GetStr(dbName, "term_scoch_stone", "text"); } }

        /// <summary>
        /// Character stats, under stat_* keys.
        /// </summary>
        public static string Text_힘 { get { return TableData.GetStr(dbName, "stat_str", "text"); } }
        public static string Text_민첩 { get { return TableData.GetStr(dbName, "stat_spd", "text"); } }
        public static string Text_기력 { get { return TableData.GetStr(dbName, "stat_spr", "text"); } }
        public static string Text_지능 { get { return TableData.GetStr(dbName, "stat_int", "text"); } }
        public static string Text_체력 { get { return TableData.GetStr(dbName, "stat_vit", "text"); } }
        public static string Text_잠재력 { get { return TableData.GetStr(dbName, "stat_potential", "text"); } }

        /// <summary>
        /// Class names from the table, counterparts to the fixed labels in StrUtil.GetClassName,
        /// followed by button captions and popup titles.
        /// </summary>
        public static string Text_기사 { get { return TableData.GetStr(dbName, "class_knight", "text"); } }
        public static string Text_궁수 { get { return TableData.GetStr(dbName, "class_archer", "text"); } }
        public static string Text_법사 { get { return TableData.GetStr(dbName, "class_sorcerer", "text"); } }
        public static string Text_보조 { get { return TableData.GetStr(dbName, "class_support", "text"); } }
        public static string Text_확인 { get { return TableData.GetStr(dbName, "button_confirm", "text"); } }
        public static string Text_취소 { get { return TableData.GetStr(dbName, "button_cancel", "text"); } }
        public static string Text_구매 { get { return TableData.GetStr(dbName, "button_purchase", "text"); } }
        public static string Text_닫기 { get { return TableData.GetStr(dbName, "button_close", "text"); } }
        public static string Text_장착 { get { return TableData.GetStr(dbName, "button_equip", "text"); } }
        public static string Text_해제 { get { return TableData.GetStr(dbName, "button_unequip", "text"); } }
        public static string Text_강화 { get { return TableData.GetStr(dbName, "button_enchant", "text"); } }
        public static string Text_판매 { get { return TableData.GetStr(dbName, "button_resale", "text"); } }
        public static string Text_보상확인 { get { return TableData.GetStr(dbName, "title_popup_prize", "text"); } }
        public static string Text_카드확인 { get { return TableData.GetStr(dbName, "title_card_buy_complete", "text"); } }
        
        /// <summary>
        /// Time unit words and the remaining-time text.
        /// </summary>
        public static string Text_일 { get { return TableData.GetStr(dbName, "unit_day", "text"); } }
        public static string Text_시간 { get { return TableData.GetStr(dbName, "unit_hour", "text"); } }
        public static string Text_분 { get { return TableData.GetStr(dbName, "unit_minute", "text"); } }
        public static string Text_남음 { get { return TableData.GetStr(dbName, "text_remain", "text"); } }
        
        public static string Text_부대레벨 { get { return TableData.GetStr(dbName, "wanted_unit_level", "text"); } }
        /// <summary>
        /// Item grade names by grade number, from item_grade_1 to item_grade_6.
        /// </summary>
        public static string Text_하급 { get { return TableData.GetStr(dbName, "item_grade_1", "text"); } }
        public static string Text_일반 { get { return TableData.GetStr(dbName, "item_grade_2", "text"); } }
        public static string Text_마법 { get { return TableData.GetStr(dbName, "item_grade_3", "text"); } }
        public static string Text_희귀 { get { return TableData.GetStr(dbName, "item_grade_4", "text"); } }
        public static string Text_전설 { get { return TableData.GetStr(dbName, "item_grade_5", "text"); } }
        public static string Text_신물 { get { return TableData.GetStr(dbName, "item_grade_6", "text"); } }

    }
}
