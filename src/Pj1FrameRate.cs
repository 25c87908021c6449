using UnityEngine;

public class Pj1FrameRate : MonoBehaviour {
	float	_eTime;
	int		_count;
	
	// Update is called once per frame
	void Update () {
		_eTime	+= Time.deltaTime;
		
		++_count;
		
		// Shows the frame count once more than a second has passed. Time beyond the second is
		// dropped, not carried into the next window.
		if(_eTime > 1.0f) {
			GetComponent<UILabel>().text	= _count.ToString();
			_eTime							= 0.0f;
			_count							= 0;
		}
	}
}
