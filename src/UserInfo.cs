/// <summary>
/// Keeps one process-wide user record, reached through Instance; HtHiveMgr sets isGuset when a
/// login completes.
/// </summary>
public class UserInfo
{
	public int cash;
	public bool isLogOut;
	public bool isGuset;
	
	static UserInfo _instance = new UserInfo();
	public static UserInfo Instance{
		get
		{
			return _instance;
		}
	}
}
