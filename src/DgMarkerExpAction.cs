/*
 * Shows experience gained on the player's marker and applies it to the user's level and exp,
 * capped at a given level. Activate plays a floating EXP label, runs the level-up loop, and asks
 * for the level-up popup. When the label effect reports back to FxFeedBackFunc with its key, a
 * level-up label and a level-up effect play if a level was gained.
 */
using UnityEngine;

public class DgMarkerExpAction  {
	
	#region definition
	
	private bool _isLevelUp;
	
	private int _expFxKey = -1;
	private string _expFxName = "Effect/MarkerGetExpLabel";
	private string _levelLabelFxName = "Effect/MarkerLvText";
	private string _levelFxName = "Effect/Fx_ChapterMarkerLevelup";
	
	#endregion	
	
	public DgMarkerExpAction(){
	}
	
	#region Interface
	
	public void Init()
	{

	}
	
	public void Clear()
	{

	}

	public void Activate(int curLevel, int exp)
    {
		_isLevelUp = false;
		_expFxKey = Pj1._fxMgr.PlayFx(_expFxName, Pj1._dungeon._userMarkerData._marker.transform, 
			Vector3.zero, Vector3.zero, -1, FxFeedBackFunc);
		GameObject fx = Pj1._fxMgr.GetFx(_expFxKey);
		if (fx == null) Util.Assert(false, string.Empty);
		var tmesh = fx.GetComponent<tk2dTextMesh>();
		// A marker with negative x scale is mirrored, so the text's x scale is flipped back to
		// keep it readable.
		if (Pj1._dungeon._userMarkerData._marker.transform.localScale.x < 0.0f)
		{
			tmesh.scale = new Vector3(-tmesh.scale.x, tmesh.scale.y, tmesh.scale.z);
		}
		
		tmesh.text = "EXP " + exp;

		// For example, level 3 with 80 exp, gaining 50 with 100 needed: the total becomes 130,
		// which is enough, leaving 30 and level 4. The next threshold is then fetched for the new
		// level.
		int ep = GameData._userData._exp + exp;
		int nextExp = (int)HtCore.eval_hero_levelup_exp(GameData._userData._level);
		while (true)
		{
			if (nextExp <= ep)
			{
				ep -= nextExp;
				GameData._userData._level += 1;

				// When the cap is hit the exp is kept toward the capped level and the loop exits.
				if (GameData._userData._level > curLevel)
				{
					GameData._userData._level = curLevel;
					ep += nextExp;
					GameData._userData._exp = ep;
					GameData._userData._nextExp = nextExp;
					break;
				}
				
				nextExp = (int)HtCore.eval_hero_levelup_exp(GameData._userData._level);
				
				GameData._userData._nextExp = nextExp;
				
				_isLevelUp = true;
				
				Protocol.Common._isUserLevelUp = true;
				Protocol.Common._newUserLevel = GameData._userData._level;
			}
			else
			{
				GameData._userData._exp = ep;
				ep = 0;
				break;
			}
		}
		
		CommonUi.ShowUserLevelUpPopup();
	}

	public void Update()
    {
	}
	
	#endregion
	
	#region Function
	/// <summary>
	/// Only the callback for the exp label's own key acts; it clears the key so a repeated callback
	/// does nothing.
	/// </summary>
	private void FxFeedBackFunc(int key)
	{
		if (_expFxKey == key)
		{
			_expFxKey = -1;
			
			if (_isLevelUp)
			{
				int lvFxKey = Pj1._fxMgr.PlayFx(_levelLabelFxName, Pj1._dungeon._userMarkerData._marker.transform, 
					Vector3.zero, -1, null);
				GameObject fx = Pj1._fxMgr.GetFx(lvFxKey);
				if (fx == null) Util.Assert(false, string.Empty);
				var tmesh = fx.GetComponent<tk2dTextMesh>();
				if (Pj1._dungeon._userMarkerData._marker.transform.localScale.x < 0.0f)
				{
					tmesh.scale = new Vector3(-tmesh.scale.x, tmesh.scale.y, tmesh.scale.z);
				}
				
				MarkerLvUpTextEvent lvUpEvent = fx.GetComponent<MarkerLvUpTextEvent>();
				// The label shows one level before and after the current level, even if the loop
				// raised it by more than one.
				lvUpEvent._beforLevel = GameData._userData._level - 1;
				lvUpEvent._afterLevel = GameData._userData._level;

				Pj1._fxMgr.PlayFx(_levelFxName, Pj1._dungeon._userMarkerData._marker.transform, 
					Vector3.zero, -1, null);
			}
		}
	}
	
	#endregion	
}
