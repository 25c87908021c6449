/// <summary>
/// Game menus.
/// </summary>
public class GameMenu
{
	// UI layer of each page: the prepare page over the episode page (UI_1_0), the tips as a popup.
	public enum EPage
	{
		AdventurePrepare = (int)UiUtil.LayerName.UI_1_1,
		BattleLoseTipPopup = (int)UiUtil.LayerName.UI_2_0,
	}
}
