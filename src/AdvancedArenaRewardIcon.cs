/*
 * A reward cell for one arena tier. After base Init loads the cell prefab, it finds the reward
 * label, the condition label and the tier sprite, and Draw fills them for a given tier and shows
 * the cell.
 */
using UnityEngine;
using Protocol;

public class AdvancedArenaRewardIcon : AdvancedArenaRewardCell
{
	private UILabel lbl_reward;
	private UILabel lbl_condition;
	private UISprite sprt_tier;
	
	public AdvancedArenaRewardIcon ()
	{
	}
	
	public override void Init(int index, Transform parent)
	{	
		base.Init(index, parent);
	
		this.lbl_reward = this.trsf_cell.Find("Label_Reward").GetComponent<UILabel>();
		this.lbl_condition = this.trsf_cell.Find("Label_Condition").GetComponent<UILabel>();
		this.sprt_tier = this.trsf_cell.Find("Sprite_Tier").GetComponent<UISprite>();
	}
	
	public override void Uninit()
	{
		// References are cleared before base.Uninit destroys the cell object.
		this.lbl_condition = null;
		this.lbl_reward = null;
		this.sprt_tier = null;
		
		base.Uninit();
	}
	
	public void Draw(AdvancedArenaData.Tier tier)
	{
		// The tier's integer value picks the sprite and both text keys. For example, tier 5 uses
		// sprite pvpClass_005 and keys advanced_arena_reward_icon_5 and
		// advanced_arena_condition_5.
		int idx = (int)tier;
		string sprt_name = string.Format("pvpClass_{0:D3}", idx);
		sprt_tier.spriteName = sprt_name;

		string reward_key = string.Format("advanced_arena_reward_icon_{0}", idx);
		string reward_str = TableData.GetStr("db_advanced_arena", reward_key, "text");
		this.lbl_reward.text = reward_str;
		
		string condition_key = string.Format("advanced_arena_condition_{0}", idx);
		string condition_str = TableData.GetStr("db_advanced_arena", condition_key, "text");
		this.lbl_condition.text = condition_str;
		
		Active();
	}
}
