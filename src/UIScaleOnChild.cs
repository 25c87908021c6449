/*
 * Scales each active child of a scroll panel by its horizontal distance from the panel's
 * clipRange.x, so the child at that point is full size and farther ones are smaller.
 */
using System.Collections.Generic;

using UnityEngine;

public class UIScaleOnChild : MonoBehaviour
{ 
	private UIPanel _panel;
	
	private List<GameObject> _activeItemList;
	
	public bool useResize = true;

	//中央に来たオブジェクトの大きさを1.0とし、離れるごとに小さくしていく
	private void Start()
	{
		_panel = this.gameObject.transform.parent.GetComponent<UIPanel>();

		_activeItemList = new List<GameObject>();

		//すでに非表示ならリストの追加しない
		for(int i = 0 ; i < this.transform.childCount ; i++)
		{
			// Only children active at Start are scaled; children activated later keep their own
			// scale.
			if(this.transform.GetChild(i).gameObject.activeInHierarchy)
			{
				_activeItemList.Add(this.transform.GetChild(i).gameObject);
			}
		}
	}

	private void Update()
	{
		if (this.gameObject.activeInHierarchy == false)
			return;

		//自分のリストインのアイテムのスケールをかえるだけ
		foreach (GameObject go in _activeItemList)
		{
			if (useResize)
			{
				if (_panel.clipRange.x != go.transform.localPosition.x)
				{
					//X座標の差分
					float dis = Mathf.Abs(_panel.clipRange.x - go.transform.localPosition.x);
					//正規化
					dis *= 0.001f;
					//スケールを設定
					Vector3 vec3 = Vector3.one * (1 - dis);
					go.transform.localScale = vec3;
				}
				else
				{
					go.transform.localScale = Vector3.one;
				}
			}
			else
			{
				go.transform.localScale = Vector3.one;
			}
		}
	}
}
