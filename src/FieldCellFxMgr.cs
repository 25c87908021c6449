/*
 * Lays out a 7-by-3 grid of battle cell anchors and plays effect prefabs parented to those cells.
 * PlayBattleFx adds each effect to a list. Update destroys and drops each effect whose animation
 * has stopped. Init must run before PlayBattleFx, which finds cells under the grid object.
 */
using System.Collections;
using UnityEngine;

public class FieldCellFxMgr
{
	const int CELL_XMAX = 7 ;
	const int CELL_YMAX = 3 ;
	GameObject _fieldCellsGo;
	ArrayList _fxList = new ArrayList();
	
	public FieldCellFxMgr()
	{
	}
	
	public void Init()
	{
		_fieldCellsGo = Util.CreateGameObject( ResourcesBundle.Load( "Battle/FieldCells" ) ) ;
		for ( int y = 0; y < CELL_YMAX ; ++y )
		{
			for ( int x = 0; x < CELL_XMAX ; ++x )
			{
				// Cell children are named by the x digit followed by the y digit, so cell (3, 1)
				// is "31"; the 7 and 3 bounds keep both coordinates single-digit.
				_fieldCellsGo.transform.Find( string.Format( "{0}{1}", x, y ) ).localPosition = Util.GetScrPos( new BtPos( x, y ), 1f ) ;
			}
		}
	}
	
	public void Uninit()
	{
		Object.Destroy( _fieldCellsGo ) ;
		_fieldCellsGo = null ;
		_fxList.Clear() ;
	}
	
	public void Update()
	{
		// i advances only when nothing is removed, because RemoveAt shifts the next effect into
		// slot i.
		for ( int i = 0; i < _fxList.Count ; )
		{ 
			GameObject fxGo = _fxList[ i ] as GameObject ;
			bool isPlaying = true ;
			if( fxGo.GetComponent<SmoothMoves.BoneAnimation> () != null )
			{
				isPlaying = fxGo.GetComponent<SmoothMoves.BoneAnimation> ().isPlaying ;
			}
			else
			{
				isPlaying = Ani.IsPlaying ( fxGo.GetComponent<SkeletonAnimation> () ) ;
			}
			
			if ( !isPlaying )
			{ 
				Object.Destroy( fxGo ) ;
				_fxList.RemoveAt( i ) ;
			}
			else
				i ++ ;
		}
	}
	
	// 播放动画
	public void PlayBattleFx( BtPos cellPos, string fxName, string aniName = null, float xScaleMultiplier = 1f )
	{
		Transform cellTra = _fieldCellsGo.transform.Find( string.Format( "{0}{1}", cellPos._x, cellPos._y ) ) ;
		GameObject fxGo = Util.CreateGameObject( ResourcesBundle.Load( string.Format( "BattleFx/{0}", fxName) ) ) ;
		
		Vector3 scale = fxGo.transform.localScale ;
		// A multiplier of -1 mirrors the effect horizontally; the default of 1 leaves it
		// unchanged.
		scale.x *= xScaleMultiplier ;
		fxGo.transform.localScale = scale ;
		
		Util.SetParent( cellTra.gameObject, fxGo, true, false, true ) ;
		if( fxGo.GetComponent<SmoothMoves.BoneAnimation> () != null )
		{
			if( aniName != null )
			{
				fxGo.GetComponent<SmoothMoves.BoneAnimation> ().Play(aniName) ;
			}
			else
			{
				fxGo.GetComponent<SmoothMoves.BoneAnimation> ().Play () ;	
			}
		}
		else if( aniName != null && aniName.Length > 0 )
		{
			Ani.Play( fxGo.GetComponent<SkeletonAnimation> (), aniName, null, null ) ;
		}
		_fxList.Add( fxGo ) ;
	}
}
