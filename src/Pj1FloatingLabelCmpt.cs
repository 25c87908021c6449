/*
 * Moves a label along _dir by _dist over _dur seconds from where it stood at Start, optionally
 * fading it out, and then destroys its parent object.
 */
using UnityEngine;

public class Pj1FloatingLabelCmpt : MonoBehaviour
{
	public Vector3 _dir = new Vector3(0.0f, 1.0f, 0.0f);
	public float _dist = 5.0f;
	public float _dur = 10.0f;
	public bool	 _decreaseAlpha = true;

	float _startTime;
	Vector3 _from;
	Vector3 _moveVector;

	void Start()
	{
		_dir.Normalize();

		_startTime = Time.time;
		_from = gameObject.GetComponent<Transform>().position;
		_moveVector = _dir * _dist;
	}

	void Update()
	{
		// With the defaults, 4 s in gives a rate of 0.4: the label is 2 units up and, if fading,
		// has alpha 0.6.
		float rate = ((Time.time - _startTime) / _dur);

		if (rate < 1.0f)
		{
			Vector3 goalPos = _from + (_moveVector * rate);
			gameObject.GetComponent<Transform>().position = goalPos;

			if (_decreaseAlpha == true)
			{
				gameObject.GetComponent<UILabel>().alpha = 1.0f - rate;
			}
		}
		else
		{
			// The parent is destroyed, not this object, which removes this label along with it.
			GameObject.Destroy(gameObject.GetComponent<Transform>().parent.gameObject);
		}
	}
}
