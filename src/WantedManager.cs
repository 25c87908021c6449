/// <summary>
/// Wanted (raid) battles.
/// </summary>
public class WantedManager
{
	// Slots of a wanted battle team (0-based); the third holds the friend's mercenary.
	public enum MercIndex
	{
		TAG_MERC_INDEX_3 = 2,
	}
}
