using UnityEngine;

public class BuildConfig {
    public enum Platform {
        Unity,
        Android,
        iPhone,
        Ralratia,	// purchases go straight to the game server (HtPurchaseRalratia)
        Test	// test builds: no store, canned friend list
    }

    public enum Config {
        RELEASE,
        DEV
    }

    /// <summary>
    /// Defaults to Android and stays consistent with os below; change both together.
    /// </summary>
    public static Platform _platform = Platform.Android;
	/// <summary>
	/// Left unset, this is RELEASE, the first enum value.
	/// </summary>
	public static Config _config;
	public static string os = "android";
	public static bool _isTestFeaturing;
    public static bool _isQA;
    public static bool _isReviewForcibly;
}
