/// <summary>
/// Refreshes state when the game comes back to the foreground or a resource runs short.
/// </summary>
public class ForegroundMgr
{
	static ForegroundMgr _instance;

	public static ForegroundMgr Instance
	{
		get
		{
			if (_instance == null)
				_instance = new ForegroundMgr();
			return _instance;
		}
	}

	// Asks the server for the running event bonuses; nothing is sent before login.
	public void RequestEventInfo()
	{
		if (GameData._userData == null || string.IsNullOrEmpty(GameData._userData._tokenNid))
			return;
		Pj1.RequestWww("event_bonus_info", Protocol.EventInfo.MakeInput(), false);
	}
}
