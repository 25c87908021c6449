/// <summary>
/// Device-wide options (sound, vibration, push, graphics, frame rate, battle presentation) with
/// their first-launch values.
/// </summary>
public class SystemOptionType
{
	public float _bgmVolume = 1.0f;
	public float _soundVolume = 1.0f;
	public bool _vibrate = true;
	public bool _pushAlarm = true;
	// Graphic set 1 (high shader, quality 1) as OptionConfig.SetGraphicSet defines it.
	public int _graphicIndex = 1;
	public bool _highShader = true;
	public int _graphicQuality = 1;
	// The option page toggles between 30 and 60.
	public int _frameRate = 30;
	public bool _cameraAction = true;
	public bool _battleEffect = true;
}
