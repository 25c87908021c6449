/*
 * Builds one city wall from an XML node, spawns a prefab chosen by its row, and switches the
 * wall's bone animation between three damage looks as hit points change, hiding it at zero. Uninit
 * destroys the spawned object.
 */
using UnityEngine;
using System.Xml;

public class BtWall
{
	public string _iid = string.Empty;
	int _hp;
	int _hpMax;
	public BtPos _pos;
	
	GameObject _wallGo;
	
	public void Init( XmlNode wallNode )
	{
		// All five attributes are required: a missing one yields a null attribute, and a
		// non-numeric value makes Convert.ToInt32 throw.
		_iid = wallNode.Attributes[ "iid" ].Value;
		_hp = System.Convert.ToInt32( wallNode.Attributes[ "hp" ].Value );
		_hpMax = System.Convert.ToInt32( wallNode.Attributes[ "hp_max" ].Value );
		_pos._x = System.Convert.ToInt32( wallNode.Attributes[ "x" ].Value );
		_pos._y = System.Convert.ToInt32( wallNode.Attributes[ "y" ].Value );
		
		// Row 0 uses prefab C, 1 uses B and 2 uses A; any other row fails the assert.
		switch( _pos._y )
		{
		case 0:
			_wallGo = Util.CreateGameObject( ResourcesBundle.Load( "Battle/MapObj_Citywall_C" ) ) ;
			break;

		case 1:
			_wallGo = Util.CreateGameObject( ResourcesBundle.Load( "Battle/MapObj_Citywall_B" ) ) ;
			break;

		case 2:
			_wallGo = Util.CreateGameObject( ResourcesBundle.Load( "Battle/MapObj_Citywall_A" ) ) ;
			break;

		default:
			Util.Assert( false, string.Empty ) ;
			break;
		}

		_wallGo.transform.position = Util.GetScrPos( _pos, 1 ) ;
		
		// In siege mode the x scale is negated to mirror the wall.
		if( Pj1._battlePlayer._mode == BattlePlayer.Mode.Siege )
		{
			Vector3 scale = _wallGo.transform.localScale ;
			scale.x *= -1 ;
			_wallGo.transform.localScale = scale ;
		}
		
		SmoothMoves.BoneAnimation wallBoneAni = _wallGo.transform.Find( "MapObj_Citywall" ).GetComponent<SmoothMoves.BoneAnimation>() ;
		Ani.Play( wallBoneAni, "Citywall_1", null, null ) ;
	}

	public void Uninit()
	{
		Object.Destroy( _wallGo ) ;
		_wallGo = null ;
	}
	
	public void ApplyHpChange( int hpChangeAmount, int resultHp )
	{
		_hp = resultHp ;
		
		// change wall look
		SmoothMoves.BoneAnimation wallBoneAni = _wallGo.transform.Find( "MapObj_Citywall" ).GetComponent<SmoothMoves.BoneAnimation>() ;
		// The float cast keeps the ratio fractional. For example, 600 of 1000 gives 0.6, which is
		// below 0.95 but at least 0.55, so Citywall_2 plays; 500 of 1000 plays Citywall_3.
		float wallHpToMaxRate = _hp / (float)_hpMax ;
		if( wallHpToMaxRate >= 0.95f )
		{
			Ani.Play( wallBoneAni, "Citywall_1", null, null ) ;
		}
		else if( wallHpToMaxRate >= 0.55f )
		{
			Ani.Play( wallBoneAni, "Citywall_2", null, null ) ;
		}
		else
		{
			Ani.Play( wallBoneAni, "Citywall_3", null, null ) ;
		}
		
		if( _hp == 0 )
		{
			// hide
			_wallGo.SetActive(false) ;
		}	
	}
}
