// Store build of the app; Max means none is set.
public enum eBuildType
{
	AppStore,
	Google_Global,
	Google_China,
	Samsung_Apps,
	Tstore,
	Max,
}
