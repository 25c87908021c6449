/*
 * Reuses instantiated prefabs, keyed by their resource path. Pop takes a parked instance with the
 * same path, or loads and caches the prefab and instantiates it, then parents and activates the
 * result. GiveBack parks up to ten instances, inactive, under _poolGo and destroys the rest.
 * _goPathTable records the path of every instance the pool created, and GiveBack asserts that the
 * object is in it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class GameObjPool
{
	private GameObject				_poolGo					= null;
	private Dictionary< string, Object >	_prefabList				= new Dictionary< string, Object >();
	/// <summary>
	/// Holds the idle instances; a path may appear several times.
	/// </summary>
	private ArrayList					_goList					= new ArrayList();
	private Hashtable				_goPathTable			= new Hashtable();

	public void Init( string poolGoPath )
	{
		_poolGo = GameObject.Find( poolGoPath );
	}

	public void Uninit()
	{
	}

	public GameObject Pop( GameObject parent, string path, bool keepLocalPos = false, bool keepLocalRot = false, bool keepLocalScale = false )
	{
		GameObject ret_go = null;

		//look for pre loaded instance.
		foreach( GameObject go in _goList )
		{
			Util.Assert( _goPathTable.ContainsKey(go) == true, string.Empty );

			string goPath = _goPathTable[ go ] as string;
			if ( goPath == path )
			{
				ret_go = go;
				_goList.Remove( go );
				break;
			}
		}

		//no created gameObject.
		//Load asset from disk and instantiate it.
		if ( ret_go == null )
		{
			Object prefab = GetPrefab( path );
			if ( prefab != null )
			{
				( prefab as GameObject ).SetActive( false );
				ret_go = Util.CreateGameObject( prefab, null, true );

				if ( ret_go != null )
				{
					SkeletonAnimation sAni = ret_go.GetComponent< SkeletonAnimation >();
					if ( sAni != null )
					{
						SkeletonDataAsset dataAsset = Pj1._gameMgr.FindDataAsset( sAni.skeletonDataAsset.name );
						if ( dataAsset != null )
						{
							sAni.skeletonDataAsset = dataAsset;
						}
					}
					
					Util.Assert( !_goPathTable.ContainsKey(ret_go), string.Empty );
					_goPathTable[ ret_go ] = path;
					ret_go.SetActive( true );
				}
			}
			else 
			{
				return null;
			}
		}

		Util.SetParent( parent, ret_go, keepLocalPos, keepLocalRot, keepLocalScale );

		if ( ret_go != null )
		{
			ret_go.SetActive( true );
		}
		
		return ret_go;
	}

	public void GiveBack( GameObject go )
	{
		Util.Assert( _goPathTable.ContainsKey(go) == true, string.Empty );
		// The limit counts every parked instance across all paths, not per path.
		const int MAX_KEEP_GAMEOBJ = 10;
		if ( _goList.Count < MAX_KEEP_GAMEOBJ ) 
		{
			Util.SetParent( _poolGo, go, false, false, false );
			go.SetActive( false );
			_goList.Add( go );
		}
		else 
		{
			_goPathTable.Remove( go );
			UnityEngine.Object.Destroy( go );
		}
	}

	public void UnloadResoruce( string path )
	{
		if ( _prefabList.ContainsKey( path ) )
		{
			_prefabList.Remove( path );
		}
	}

	private Object GetPrefab( string path )
	{
		if ( _prefabList.ContainsKey( path ) )
		{
			return _prefabList[ path ];
		}

		// The result is cached even when the load returns null, so later Pops for that path return
		// null until UnloadResoruce removes the entry.
		Object prefab =  ResourcesBundle.Load( path );
		_prefabList.Add( path, prefab );
		return prefab;
	}
}
