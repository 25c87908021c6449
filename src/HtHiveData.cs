/*
 * Holds the platform session and login state, which HtHiveMgr fills from SDK results and which is
 * reached through Pj1._htHiveData.
 */
using VelraRia;
public class HtHiveData
{
	public HtHiveMgr.State _state;

	public string	_uid;
	public string	_vid;
	public string	_sessionToken;
	public string	_did					= string.Empty;
	public string	_currentVid;
	public string	_usedVid;

	public bool		_inited;
	public bool		_isAuthorized;

	public HtHiveData()
	{
	}
}
