/// <summary>
/// Returns DEV_ACCOUNT_AVAILABLE for DEV builds and HIVE_ONLY for every other build configuration.
/// </summary>
public class LoginConfig {
	public enum LoginType {
		DEV_ACCOUNT_AVAILABLE,
		HIVE_ONLY
	};

	public static LoginType GetLoginType() {
		if (BuildConfig._config == BuildConfig.Config.DEV) {
			return LoginType.DEV_ACCOUNT_AVAILABLE;
		} else {
			return LoginType.HIVE_ONLY;
		}
	}
}
