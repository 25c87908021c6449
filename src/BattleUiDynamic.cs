/*
 * Runs timed linear animations on GameObjects: scale, world X, world Y, local X, or alpha, each
 * moving from a start value to an end value between a start time and an end time. Callers queue
 * animations with Add into one static list that every caller shares. Update then advances them all
 * by the game clock. EndDynObjs jumps every queued animation to its end value and empties the
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleUiDynamic
{

	/// <summary>
	/// Common contract for queued animations: Update writes the value for the given time, and IsEnd
	/// tells the queue when to drop the entry.
	/// </summary>
	public abstract class Obj {
		public abstract void Update(float curTime);

		public abstract bool IsEnd(float curTime);
	}

	public class Scale : Obj {
		GameObject _gameObj;
		float _startTime=0;
		float _endTime=0;

		Vector3 _startScale = Vector3.one;
		Vector3 _endScale = Vector3.one;
		Vector3 _diffScale = Vector3.zero;

		public Scale(GameObject gameObj, float startTime, float endTime, Vector3 startScale, Vector3 endScale) {
			_gameObj = gameObj;
			_startTime = startTime;
			_endTime = endTime;
			_startScale = startScale;
			_endScale = endScale;
			_diffScale = _endScale - _startScale;

		}

		/// <summary>
		/// The division only runs when startTime &lt;= curTime &lt; endTime, so a zero or negative
		/// duration never reaches it and simply snaps to the end scale. Example: start 1, end 3,
		/// scale 1 to 3, curTime 2 gives rate 0.5 and scale 2. Before startTime nothing is written,
		/// so the object keeps whatever scale it already had.
		/// </summary>
		public override void Update(float curTime) {
			if (!IsEnd(curTime)) {
				if (curTime >= _startTime) {
					float rate = (curTime - _startTime) / (_endTime - _startTime);
					rate = Mathf.Max(0, Mathf.Min(rate, 1));

					if (_gameObj != null) {
						// Uses the difference cached in the constructor rather than subtracting
						// the two scales every frame.
						Vector3 size = _startScale + (_diffScale * rate);
						_gameObj.transform.localScale = size;
					}
				}
			} else {
				// Once the end time is reached, the exact end scale is written so the object does
				// not stop at the last partial value.
				if (_gameObj != null) {
					_gameObj.transform.localScale = _endScale;
				}
			}
		}

		public override bool IsEnd(float curTime) {
			if (curTime >= _endTime) {
				return true;
			}
			return false;
		}
	}



	public class PosX : Obj {
		GameObject _gameObj;
		float _startTime=0;
		float _endTime=0;

		float _startX = 0;
		float _endX = 0;
		float _diffX = 0;

		public PosX(GameObject gameObj, float startTime, float endTime, float startX, float endX) {
			_gameObj = gameObj;
			_startTime = startTime;
			_endTime = endTime;
			_startX = startX;
			_endX = endX;
			_diffX = _endX - _startX;

		}

		/// <summary>
		/// Same timing rules as Scale, but only the world-space x is changed, and y and z are read
		/// back and kept as they are.
		/// </summary>
		public override void Update(float curTime) {
			if (!IsEnd(curTime)) {
				if (curTime >= _startTime) {
					float rate = (curTime - _startTime) / (_endTime - _startTime);
					rate = Mathf.Max(0, Mathf.Min(rate, 1));

					if (_gameObj != null) {
						Vector3 pos = _gameObj.transform.position;
						pos.x = _startX + (_diffX * rate);
						_gameObj.transform.position = pos;
					}
				}
			} else {
				if (_gameObj != null) {
					Vector3 pos = _gameObj.transform.position;
					pos.x = _endX;
					_gameObj.transform.position = pos;
				}
			}
		}

		public override bool IsEnd(float curTime) {
			if (curTime >= _endTime) {
				return true;
			}
			return false;
		}
	}

	public class PosY : Obj {
		GameObject _gameObj;
		float _startTime=0;
		float _endTime=0;

		float _startY = 0;
		float _endY = 0;
		float _diffY = 0;

		public PosY(GameObject gameObj, float startTime, float endTime, float startY, float endY) {
			_gameObj = gameObj;
			_startTime = startTime;
			_endTime = endTime;
			_startY = startY;
			_endY = endY;
			_diffY = _endY - _startY;

		}

		public override void Update(float curTime) {
			if (!IsEnd(curTime)) {
				if (curTime >= _startTime) {
					float rate = (curTime - _startTime) / (_endTime - _startTime);
					rate = Mathf.Max(0, Mathf.Min(rate, 1));

					if (_gameObj != null) {
						Vector3 pos = _gameObj.transform.position;
						pos.y = _startY + (_diffY * rate);
						_gameObj.transform.position = pos;
					}
				}
			} else {
				if (_gameObj != null) {
					Vector3 pos = _gameObj.transform.position;
					pos.y = _endY;
					_gameObj.transform.position = pos;
				}
			}
		}

		public override bool IsEnd(float curTime) {
			if (curTime >= _endTime) {
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Like PosX but in localPosition, so the x is relative to the parent transform rather than
	/// world space.
	/// </summary>
	public class LocalPosX : Obj {
		GameObject _gameObj;
		float _startTime=0;
		float _endTime=0;

		float _startLocalX = 0;
		float _endLocalX = 0;
		float _diffX = 0;

		public LocalPosX(GameObject gameObj, float startTime, float endTime, float startLocalX, float endLocalX) {
			_gameObj = gameObj;
			_startTime = startTime;
			_endTime = endTime;
			_startLocalX = startLocalX;
			_endLocalX = endLocalX;
			_diffX = _endLocalX - _startLocalX;

		}

		/// <summary>
		/// Only localPosition.x is interpolated; the other local components are preserved by
		/// reading the vector first.
		/// </summary>
		public override void Update(float curTime) {
			if (!IsEnd(curTime)) {
				if (curTime >= _startTime) {
					float rate = (curTime - _startTime) / (_endTime - _startTime);
					rate = Mathf.Max(0, Mathf.Min(rate, 1));

					if (_gameObj != null) {
						Vector3 localPos = _gameObj.transform.localPosition;
						localPos.x = _startLocalX + (_diffX * rate);
						_gameObj.transform.localPosition = localPos;
					}
				}
			} else {
				if (_gameObj != null) {
					Vector3 localPos = _gameObj.transform.localPosition;
					localPos.x = _endLocalX;
					_gameObj.transform.localPosition = localPos;
				}
			}
		}

		public override bool IsEnd(float curTime) {
			if (curTime >= _endTime) {
				return true;
			}
			return false;
		}
	}

	public class Alpha : Obj {
		GameObject _gameObj;

		float _startTime=0;
		float _endTime=0;
		float _diffAlpha = 0;

		float _startAlpha = 1;
		float _endAlpha = 1;

		public Alpha(GameObject gameObj, float startTime, float endTime, float startAlpha, float endAlpha) {
			_gameObj = gameObj;
			_startTime = startTime;
			_endTime = endTime;
			_startAlpha = startAlpha;
			_endAlpha = endAlpha;
			_diffAlpha = _endAlpha - _startAlpha;

		}

		/// <summary>
		/// Computes the alpha with the same clamped rate as the other animations and hands the
		/// number to Util.SetAlpha on the object's transform.
		/// </summary>
		public override void Update(float curTime) {
			if (!IsEnd(curTime)) {
				if (curTime >= _startTime) {
					float rate = (curTime - _startTime) / (_endTime - _startTime);
					rate = Mathf.Max(0, Mathf.Min(rate, 1));

					if (_gameObj != null) {
						float alpha = _startAlpha + (_diffAlpha * rate);
						Util.SetAlpha(_gameObj.transform, alpha);
					}
				}
			} else {
				if (_gameObj != null) {
					Util.SetAlpha(_gameObj.transform, _endAlpha);
				}
			}
		}

		public override bool IsEnd(float curTime) {
			if (curTime >= _endTime) {
				return true;
			}
			return false;
		}
	}


	/// <summary>
	/// Static, so every Add call feeds this single queue no matter who schedules the animation.
	/// </summary>
	static List<Obj> _dynObjList = new List<Obj>();

	public static void Add(Obj dynObj) {
		_dynObjList.Add(dynObj);
	}

	public static void Update() {
		UpdateDynObjs(Time.time);
	}

	/// <summary>
	/// float.MaxValue makes IsEnd true for every entry, so each one writes its end value and the
	/// list ends up empty.
	/// </summary>
	public static void EndDynObjs() {
		UpdateDynObjs(float.MaxValue);
	}

	/// <summary>
	/// Each entry is updated before its end check, so a finished animation always writes its final
	/// value once before it is removed.
	/// </summary>
	static void UpdateDynObjs(float curTime) {
		for (int i = 0; i < _dynObjList.Count; ) {
			_dynObjList[i].Update(curTime);
			if (_dynObjList[i].IsEnd(curTime)) {
				_dynObjList.RemoveAt(i);
			} else {
				// The index only advances when nothing was removed, because RemoveAt shifts the
				// next entry into slot i.
				i++;
			}
		}
	}

}
