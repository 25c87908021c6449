namespace TextMacro
{
	// Popup indices (db_popupString) of the alert messages; each index is the number its name ends in.
	public class MODE_ID
	{
		public const int Id_AlertMessages_MessageData_28 = 28;
		public const int Id_AlertMessages_MessageData_76 = 76;
	}
}
