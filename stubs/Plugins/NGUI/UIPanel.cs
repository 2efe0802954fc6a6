// Stand-in for NGUI's UIPanel, UIDrawCall (its Clipping modes) and UIAnchor: panel settings and alpha as plain state, nothing drawn.
using UnityEngine;

public class UIPanel : MonoBehaviour {
	public enum DebugInfo { None, Gizmos, Geometry }

	public bool generateNormals;
	public bool cullWhileDragging = true;
	public bool widgetsAreStatic;
	public bool showInPanelTool = true;
	public DebugInfo debugInfo = DebugInfo.Gizmos;
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
	// x, y: centre of the clip area; z, w: its size
	public Vector4 clipRange;
	// NGUI keeps a panel's alpha within 0..1
	[SerializeField] float mAlpha = 1f;
	public float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
}

public class UIDrawCall : MonoBehaviour {
	public enum Clipping { None, HardClip, AlphaClip, SoftClip }
}

// the game only plays the anchor's animation; the anchoring itself is screen layout, which a headless run has none of
public class UIAnchor : MonoBehaviour {
}
