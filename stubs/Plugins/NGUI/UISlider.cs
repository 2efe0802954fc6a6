// Stand-in for NGUI 2's UISlider: sliderValue (0..1) moves the thumb along fullSize.x and is sent to eventReceiver's functionName on each change.
using UnityEngine;

public class UISlider : MonoBehaviour {
	public Transform thumb;
	public Vector2 fullSize = new Vector2(200f, 20f);
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";

	[SerializeField] float rawValue = 1f;

	public float sliderValue {
		get { return rawValue; }
		set { Set(value, false); }
	}

	void Start() {
		Set(rawValue, true);
	}

	void Set(float input, bool force) {
		float val = Mathf.Clamp01(input);
		if (val < 0.001f) val = 0f;
		if (!force && val == rawValue) return;
		rawValue = val;
		if (thumb != null) {
			var pos = thumb.localPosition;
			// Horizontal thumb only; NGUI also handles vertical sliders.
			thumb.localPosition = new Vector3(fullSize.x * val, pos.y, pos.z);
		}
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName)) eventReceiver.SendMessage(functionName, val, SendMessageOptions.DontRequireReceiver);
	}
}
