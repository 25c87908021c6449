/// <summary>
/// Scene constants of the battle.
/// </summary>
public static class GlobalConstants
{
	public const string kMainCameraPath = "Main Camera";
	// Battle field layers; user layers that UiUtil.LayerName (8 to 30) leaves free.
	public const int kLayerGroundBelow = 3;
	public const int kLayerGround = 6;
	public const int kLayerAboveGround = 7;
}
