/// <summary>
/// Holds the program's endpoint strings as public static fields: content and movie locations, the
/// live game server, QA, review, test and developer servers, and region cloud servers. It also
/// holds a query base ending in "?" for appending parameters, a store link for each platform,
/// promotion links and community pages. Because the fields are public and mutable, any of them can
/// be reassigned at run time. _devServerAddress copies kDevAdress during static initialization,
/// which works only because kDevAdress is declared first; a later change to either field leaves the
/// other unchanged.
/// </summary>
public class ServerIP
{
	public static string _cdnAddress = "http://cdn.example";

	public static string _cdnSubAddress = string.Empty;

	public static string _movicAddress = "http://cdn.example/Movie";

	public static string _serverAddress = "https://game.example";

	public static string _qaServerAddress = "https://qa.publisher.example:443/gameserver";

	public static string _reviewiOSServerAddress = "https://review01.publisher.example:443/gameserver";

	public static string _reviewAndroidServerAddress = "https://review02.publisher.example:443/gameserver";

	public static string _testServerAddress = "http://192.168.0.103:80/gameserver";

	private static string kDevAdress = "http://192.168.0.100/gameserver/";

	public static string kGlobalCloudURL = "https://game.example";

	public static string kAsiaCloudURL = "https://game.example";

	public static string kKoreaCloudURL = "https://game.example";

	public static string kChinaCloudURL = "https://game.example";

	public static string kJapanCloudURL = "https://game.example";

	public static string _devServerAddress = ServerIP.kDevAdress;

	public static string _rimbaudServerAddress = "http://203.0.113.28/gameserver";

	public static string _jkkwonServerAddress = "http://192.168.0.70/gameserver";

	public static string _devJkkwonServerAddress = "https://game.example";

	public static string _cdsAddress = "http://cds.publisher.example/mcc/mcc_check_v2.php?";

	public static string _androidMarketAddress = "market://details?id=com.example.game.android.google.global.normal";

	public static string _iosMarketAddress = "http://itune.apple.com/app/id000000000";

	public static string _androidCpiAddress = "market://details?id=com.example.game.android.google.global.normal";

	public static string _iosCpiAddress = "http://crossevent.publisher.example/redirect/index.html?seq=430";

	public static string _communityAddress = "http://cafe.naver.com/examplecafe";

	public static string _communityAddressGlobal = "https://www.facebook.com/examplegame";
}
