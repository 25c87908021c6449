/*
 * On Awake, sets each child's shared material render queue to minus the number before the first
 * underscore in the child's name, so 3_star gets -3.
 */
using UnityEngine;
using System;

public class RenderIndex : MonoBehaviour {
	void Awake()
	{
		for(int i = 0; i < transform.childCount; ++i)
		{
			Material material = null;

			if (transform.GetChild(i).renderer && transform.GetChild(i).renderer.sharedMaterial) {
				material = transform.GetChild(i).renderer.sharedMaterial;
			}

			if (material != null) {
				string name = transform.GetChild(i).name;
				string[] temp = name.Split('_');

				int index = Convert.ToInt32(temp[0]);
				material.renderQueue = -index;
			}
		}
	}
}
