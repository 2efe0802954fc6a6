// Stand-in for NGUI 2's UIDraggablePanel and UIDragPanelContents: the scroll settings as plain state; ResetPosition scrolls the contents back to the clip area's top-left.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour {
	public enum DragEffect { None, Momentum, MomentumAndSpring }
	public enum ShowCondition { Always, OnlyIfNeeded, WhenDragging }

	public bool restrictWithinPanel = true;
	public bool disableDragIfFits;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public bool smoothDragStart = true;
	public Vector3 scale = Vector3.one;
	public float scrollWheelFactor;
	public float momentumAmount = 35f;
	public Vector2 relativePositionOnReset = Vector2.zero;
	public bool repositionClipping;
	public bool iOSDragEmulation = true;
	public Component horizontalScrollBar;
	public Component verticalScrollBar;
	public ShowCondition showScrollBars = ShowCondition.OnlyIfNeeded;

	// As NGUI scrolls: the panel moves and its clip range moves back the other way, so the clip area stays put while the contents
	// (the child transforms, the highest and leftmost of them) come to its top-left on the axes this panel scrolls along (scale).
	public void ResetPosition() {
		// relativePositionOnReset is ignored: this stub always goes to the top-left, where NGUI
		// scrolls to that relative position.
		var panel = GetComponent<UIPanel>();
		if (panel == null) return;
		float left = float.MaxValue, top = float.MinValue;
		Bounds(transform, Vector3.zero, ref left, ref top);
		if (left == float.MaxValue) return;
		Vector4 clip = panel.clipRange;
		Vector3 move = Vector3.zero;
		if (scale.x != 0f) move.x = clip.x - clip.z * 0.5f - left;
		if (scale.y != 0f) move.y = clip.y + clip.w * 0.5f - top;
		transform.localPosition += move;
		panel.clipRange = new Vector4(clip.x - move.x, clip.y - move.y, clip.z, clip.w);
	}

	static void Bounds(Transform parent, Vector3 offset, ref float left, ref float top) {
		foreach (Transform child in parent) {
			if (!child.gameObject.activeSelf) continue;
			Vector3 p = offset + child.localPosition;
			left = Mathf.Min(left, p.x);
			top = Mathf.Max(top, p.y);
			Bounds(child, p, ref left, ref top);
		}
	}
}

public class UIDragPanelContents : MonoBehaviour {
	public UIDraggablePanel draggablePanel;
}
