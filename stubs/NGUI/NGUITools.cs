// Stands in for NGUI's NGUITools helpers, working on the engine stand-in's hierarchy.
using UnityEngine;

public static class NGUITools {
	// Puts the object and all its children on the layer.
	public static void SetLayer(GameObject go, int layer) {
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; ++i) SetLayer(t.GetChild(i).gameObject, layer);
	}

	// The first camera that draws the layer, or null.
	public static Camera FindCameraForLayer(int layer) {
		foreach (Camera cam in Camera.allCameras)
			if ((cam.cullingMask & (1 << layer)) != 0) return cam;
		return null;
	}

	public static T FindInParents<T>(GameObject go) where T : Component {
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent) {
			T c = t.GetComponent<T>();
			if (c != null) return c;
		}
		return null;
	}
}
