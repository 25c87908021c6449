/*
 * Spawns the catapult object, places it at a grid position chosen by the current battle mode and
 * starts its Idle animation; Uninit destroys it.
 */
using UnityEngine;

public class BtCatapult
{
	public GameObject _catapultGo = null ;
	
	public BtCatapult()
	{
	}
	
	public void Init()
	{
		// 生成
		_catapultGo = Util.CreateGameObject(ResourcesBundle.Load("Battle/BattleObj_Catapult")) ;
		
		// 位置
		BtPos pos = new BtPos() ;
		Vector3 scale = _catapultGo.transform.localScale ;
		// Siege puts it at column -1 and BeSiege at column 7, flipped horizontally by negating
		// scale.x; any other mode leaves pos as new BtPos() built it.
		if (Pj1._battlePlayer._mode == BattlePlayer.Mode.Siege)
		{
			pos._x = -1 ;
			pos._y = 0 ;
		}
		else if (Pj1._battlePlayer._mode == BattlePlayer.Mode.BeSiege)
		{
			pos._x = 7 ;
			pos._y = 0 ;
			scale.x *= -1f ;
		}
		_catapultGo.transform.position = Util.GetScrPos(pos) ;
		_catapultGo.transform.localScale = scale ;

		// Idleを再生
		Ani.Play(_catapultGo.transform.GetComponent<SkeletonAnimation>(), "Idle") ;
	}
	
	public void Uninit()
	{
		GameObject.Destroy(_catapultGo) ;
		_catapultGo = null ;
	}
	
}
