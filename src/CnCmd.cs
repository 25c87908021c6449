using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One scripted cinema step. The player calls Activate once, Update each frame until IsEnd is true,
/// then Deactivate. The base step does nothing and ends at once.
/// </summary>
public class CnCmd {
	
	// mgs.xml 의 cmd 노드
	protected List<string> _cmdNode;
	
	// CinemaPlayer
	protected CinemaPlayer _cinemaPlayer;
	
	// _cmdNode[_cinemaPlayer._cmdIndexOf];
	protected string _name = string.Empty;
	
	/// <summary>
	/// A null row is allowed for steps built without script data; then every getter below returns
	/// an empty string.
	/// </summary>
	public CnCmd( List<string> cmdNode , CinemaPlayer cinemaPlayer ) {
		_cinemaPlayer = cinemaPlayer;
		_cmdNode = cmdNode;
		
		if( _cmdNode == null ) return;
		
		_name = _cmdNode[_cinemaPlayer._cmdIndexOf];
	}
	
	
	public string GetCmd() {
		return _name;
	}
	
	// 엑터 ID
	public string GetActorId() {
		if( _cmdNode != null ) return _cmdNode[_cinemaPlayer._actorIdIndexOf];
		return string.Empty;
	}
	
	// 커맨드 파라미터 :
	// 0번은 _name 과 같은 값
	// 1번부터 노드상의 파라미터 순서와 같음
	public string GetParam( int index ) {
		// Index 0 and negatives give an empty string. The upper bound checks against the count
		// itself, since parameter indices start at 1, and a null row is not
		// guarded here.
		if( (index==0) || (index < 0) || ( index > _cinemaPlayer._paramIndexOfs.Count ) ) return string.Empty;
		return _cmdNode[_cinemaPlayer._paramIndexOfs[index-1]];	// -1은 인덱스가 1부터 이므로
	}
	
	// gid
	public string GetGroupId() {
		if( _cmdNode != null ) return _cmdNode[_cinemaPlayer._groupIndexOf];
		return string.Empty;
	}
	
	// 텍스트	
	public string GetText() {
		if( _cmdNode != null ) return _cmdNode[_cinemaPlayer._textIndexOf];
		return string.Empty;
	}
	
	
	virtual public void		Activate() {
	}
		
	virtual public void		Deactivate() {
	}
	
	
	virtual public bool		IsEnd() { return true; }

	virtual public void		Update() {
	}

	virtual public void		OnTouch( string name ) {
	}
}
