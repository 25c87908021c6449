/*
 * Displays the player's advanced-arena win, loss and revenge counts. Init caches three labels
 * found under a fixed path of the given page, Draw writes the current counts from GameData, and
 * Uninit drops the label references.
 */
using UnityEngine;
using Protocol;

public class AdvancedArenaRegister
{
	private UILabel lbl_win;
	private UILabel lbl_lose;
	private UILabel lbl_revenge;
	
	public AdvancedArenaRegister ()
	{
	}
	
	public void Init(Transform parentPage)
	{
		this.lbl_win = parentPage.Find("Anchor/BattleRegister/Label_Win_Count").GetComponent<UILabel>();
		this.lbl_lose = parentPage.Find("Anchor/BattleRegister/Label_Lose_Count").GetComponent<UILabel>();
		this.lbl_revenge = parentPage.Find("Anchor/BattleRegister/Label_Revenger_Count").GetComponent<UILabel>();
	}
	
	public void Uninit()
	{
		this.lbl_win = null;
		this.lbl_lose = null;
		this.lbl_revenge = null;
	}
	
	/// <summary>
	/// Needs Init first; "{0:N0}" adds group separators, so 12345 shows as 12,345 under an English
	/// culture.
	/// </summary>
	public void Draw()
	{
		this.lbl_win.text = string.Format("{0:N0}", GameData._advancedArenaData.Win);
		this.lbl_lose.text = string.Format("{0:N0}", GameData._advancedArenaData.Lose);
		this.lbl_revenge.text = string.Format("{0:N0}", GameData._advancedArenaData.Revenge);
	}
}
