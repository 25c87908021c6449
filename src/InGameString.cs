/// <summary>
/// Popup indices of the built-in messages (rows of db_popupString).
/// </summary>
public static class InGameString
{
	public static class Xml
	{
		// Numbers chosen here, above every literal popup index the code uses.
		public enum message_index
		{
			error = 1000,
			need_up_version = 1001,
			server_inspection = 1002,
			purchase_already_exist = 1003,
		}
	}
}
