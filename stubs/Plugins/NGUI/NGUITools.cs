// Stand-in for NGUI 2's NGUITools: SetActive (Unity 4 style, waking children that were all off), AddChild and Destroy.
using UnityEngine;

public static class NGUITools {
	public static void SetActive(GameObject go, bool state) {
		if (go == null) return;
		if (state) Activate(go.transform);
		else go.SetActive(false);
	}

	// as NGUI: activate the object; if none of its children is active, activate them too (and theirs, likewise)
	static void Activate(Transform t) {
		t.gameObject.SetActive(true);
		foreach (Transform child in t) {
			if (child.gameObject.activeSelf) return;
		}
		foreach (Transform child in t) Activate(child);
	}

	public static GameObject AddChild(GameObject parent) {
		return Attach(new GameObject(), parent);
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab) {
		return Attach((GameObject)Object.Instantiate(prefab), parent);
	}

	static GameObject Attach(GameObject go, GameObject parent) {
		if (go != null && parent != null) {
			var t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	// as NGUI: a GameObject leaves its parent at once, then is destroyed
	public static void Destroy(Object obj) {
		if (obj == null) return;
		var go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}
}
