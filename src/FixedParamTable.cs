/// <summary>
/// Static fixed values for the cure, cheer, revive rate and perfect revive parameters, exposed only
/// through getters, so callers cannot change them.
/// </summary>
public class FixedParamTable
{
	private static int _cureParam = 10;
	private static int _cheerParam = 10;
	private static int _reviveRateParam = 30;
	private static int _perfectReviveParam = 100;

	public static int GetCureParam()
	{
		return _cureParam;
	}

	public static int GetCheerParam()
	{
		return _cheerParam;
	}
	
	public static int GetReviveRateParam()
	{
		return _reviveRateParam;
	}
	
	public static int GetPerfectReviveParam()
	{
		return _perfectReviveParam;
	}

}
