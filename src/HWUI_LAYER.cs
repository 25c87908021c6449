// UI layers by role.
public static class HWUI_LAYER
{
	public const int POPUP = (int)UiUtil.LayerName.UI_Popup;
}
