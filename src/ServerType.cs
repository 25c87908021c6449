/// <summary>
/// The chosen server option: its mobile country code, empty until one is chosen.
/// </summary>
public class ServerType
{
	public string _serverText = string.Empty;
}
