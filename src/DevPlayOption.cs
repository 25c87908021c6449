/// <summary>
/// Developer play switches: mute all sound, and force a time scale on battles. All off by default.
/// </summary>
public class DevPlayOption
{
	static DevPlayOption _instance;

	public bool _isSoundMute;
	public bool _useTimeScale;
	public float _timeScale = 1.0f;

	public static DevPlayOption GetInstance()
	{
		if (_instance == null)
			_instance = new DevPlayOption();
		return _instance;
	}
}
