/*
 * Spawns clones of _orignalObject at random intervals between _createMinTime and _createMaxTime
 * seconds, each with a random position across the screen width, a height within a band, a tilt and
 * a size, then plays its skeleton animation at a random speed. Every Update also destroys clones
 * whose animation has stopped and drops them from _starList.
 */
using UnityEngine;
using System.Collections;

public class StarRainControl : MonoBehaviour
{
	public GameObject 	_orignalObject;
	public float 		_starDelayTime;

	public float		_createMaxTime		= 5.0f;
	public float		_createMinTime		= 1.0f;
	public float		_starHeightOffset	= 100.0f;
	public float		_starMinSize		= 0.2f;
	
	public float		_starMinTime		= 1.0f;
	public float		_starLifeTime		= 4.0f;
	public float		_starMaxRotate		= 90;
	
	
	
	float 			_createTime		= 0.0f;
	ArrayList 		_starList		= new ArrayList();
	
	
	struct STARDATA
	{
		public float 			_delaytime;
		public GameObject		_starObject;
		public SkeletonAnimation skelAnimation;
	}
	
	void Awake()
	{
		// The first star also waits a random delay; a delay of zero or less never passes the guard
		// in Update, so nothing would spawn.
		_createTime = Random.Range(_createMinTime, _createMaxTime);
	}

	void Update ()
	{
		//타이머 틱?
		if(_createTime > 0.0f)
		{
			_createTime -= Time.deltaTime;
			if(_createTime <= 0.0f)
			{
				//다음 타이머를 셋팅한다.
				_createTime	= Random.Range(_createMinTime, _createMaxTime);
				
				//등장
				STARDATA stardata		= new STARDATA();
				stardata._delaytime 	= _starDelayTime;
				stardata._starObject	= Util.CreateGameObject(_orignalObject, null);
				stardata._starObject.SetActive(true);
				
				float screenX = Screen.width*0.5f;
				
				stardata._starObject.transform.parent = _orignalObject.transform.parent;
				// X spans half the screen width either side of the parent's origin; Y lies between
				// the template's y and _starHeightOffset below it, so y 200 with offset 100 gives
				// 100 to 200.
				stardata._starObject.transform.localPosition = new Vector3(Random.Range(-screenX, screenX), Random.Range(_orignalObject.transform.localPosition.y, _orignalObject.transform.localPosition.y-_starHeightOffset), _orignalObject.transform.localPosition.z);
				
				stardata._starObject.transform.Rotate(new Vector3(0.0f, 0.0f, -1.0f), Random.Range(0.0f, _starMaxRotate));
				
				// Uniform scale between _starMinSize and 1, with Z kept at 1.
				float randomScale = Random.Range(_starMinSize, 1.0f);
				stardata._starObject.transform.localScale = new Vector3(randomScale, randomScale, 1.0f);

				stardata.skelAnimation = stardata._starObject.GetComponent<SkeletonAnimation>();
				
				Ani.Play(stardata.skelAnimation, "animation");
				// _starLifeTime divided by a random time between _starMinTime and _starLifeTime;
				// with the defaults 1 and 4 the speed lies between 1 and 4, so a pick of 2 plays
				// twice as fast.
				stardata.skelAnimation.timeScale = _starLifeTime/Random.Range(_starMinTime, _starLifeTime);
				
				_starList.Add(stardata);
			}		
		}
		
		//오브젝트를 정리한다.
		ArrayList removeList = new ArrayList();
		
		for(int ii=0; ii < _starList.Count; ++ii)
		{
			STARDATA stardata = (STARDATA)_starList[ii];
		
			//재생이 끝나면 죽이기
			if(!Ani.IsPlaying(stardata.skelAnimation))
			{
				STARDATA kill_star = (STARDATA)_starList[ii];
				GameObject.Destroy(kill_star._starObject);
				// Removal waits for a second list so indices stay valid during the scan.
				removeList.Add((STARDATA)_starList[ii]);
			}
		}
		
		foreach(STARDATA stardata in removeList)
		{
			_starList.Remove(stardata);
		}
		
		removeList.Clear();
	}
	
	void Destroy()
	{
		foreach(STARDATA stardata in _starList)
		{
			GameObject.Destroy(stardata._starObject);
		}

		_starList.Clear();
	}
}
