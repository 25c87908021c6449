// UI layers of the dungeon screens.
public static class UiDepth
{
	// The layer of the other dungeon pages (UI_0_1); the clear screen stacks its parts above it.
	public const int DUNGEON = (int)UiUtil.LayerName.UI_0_1;
	// Above the reward boxes (DUNGEON + 5).
	public const int TOOLTIP = DUNGEON + 6;
}
