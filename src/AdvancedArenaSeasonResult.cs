/*
 * Shows a promotion or demotion view when the player's current arena tier differs from the tier
 * stored in OptionConfig. Active creates both views and activates the one that matches the
 * direction of change, passing it the old tier, the new tier and both click handlers. When the
 * tiers are equal, the object becomes active without showing either view. Deactive closes any view
 * that is showing and drops both, and OnClick forwards clicks to both views only while active.
 */
using UnityEngine;
using Protocol;

public class AdvancedArenaSeasonResult
{
	public delegate void OnClickHandler();
	
	private AdvancedArenaPromotion promotion = null;
	private AdvancedArenaDemotion demotion = null;
	
	private bool isActive = false;
	
	public AdvancedArenaSeasonResult ()
	{
	}
	
	public void Init()
	{
		this.promotion = new AdvancedArenaPromotion();
		this.demotion = new AdvancedArenaDemotion();
	}
	
	public void Uninit()
	{
		this.promotion = null;
		this.demotion = null;
	}
	
	public void Active(OnClickHandler onOkHandler, OnClickHandler onRewardHandler)
	{
		AdvancedArenaData.Tier old_tier = OptionConfig.GetAdvancedArenaTier();
		// Nothing is shown when either tier is Invalid; there is nothing to compare.
		if(old_tier == AdvancedArenaData.Tier.Invalid){
			return;
		}
		
		if(GameData._advancedArenaData.MyTier == AdvancedArenaData.Tier.Invalid){
			return;
		}
		
		this.isActive = true;
		// Both views are created fresh on each Active that passes the checks and are released by
		// Deactive through Uninit.
		Init();
		
		// The comparison follows enum order, so a higher value means promotion; moving from tier 3
		// to tier 4 opens the promotion view.
		if(GameData._advancedArenaData.MyTier > old_tier){
			this.promotion.Active(old_tier, GameData._advancedArenaData.MyTier, onOkHandler, onRewardHandler);
		}
		else if(GameData._advancedArenaData.MyTier < old_tier){
			this.demotion.Active(old_tier, GameData._advancedArenaData.MyTier, onOkHandler, onRewardHandler);
		}
	}
	
	public void Deactive()
	{
		this.isActive = false;
		
		if(this.promotion != null && this.promotion.IsActive()){
			this.promotion.Deactive();
		}
		
		if(this.demotion != null && this.demotion.IsActive()){
			this.demotion.Deactive();
		}
		
		Uninit();
	}
	
	public bool IsActive()
	{
		return this.isActive;
	}
	
	public void OnClick(GameObject uiObj)
	{
		if(this.isActive == false){
			return;
		}
		
		if(this.promotion != null){
			this.promotion.OnClick(uiObj);
		}
		
		if(this.demotion != null){
			this.demotion.OnClick(uiObj);
		}
	}
}
