/*
 * Turns an object with a BoxCollider into a vertically dragged, clipped list. Initiate must run
 * first, because it sets items, grid and draggable. It builds a ScrollPanel holding an optional
 * header and a ScrollGrid. It also adds a ScrollTrigger collider over the same area so a drag
 * anywhere in it moves the panel. Existing children move into the grid. AddItem and RemoveItem
 * keep the items list in step with grid children, and ResetPosition re-lays them out after the
 * frame ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour {

	public List<GameObject> items {
		get;
		private set;
	}

	private UIGrid grid;
	private UIDraggablePanel draggable;

	/// <summary>
	/// distance is the row height, sorted enables the grid's name ordering, and topMargin pushes
	/// rows down below the header.
	/// </summary>
	public void Initiate (float distance, bool sorted, float topMargin = 0, GameObject headerPrefab = null) {
		items = new List<GameObject> ();

		// The collider's size defines the visible area; it is read before the collider is
		// destroyed and reused for the clip range and the trigger.
		var scrollArea = new Vector3 (
			gameObject.GetComponent<BoxCollider> ().size.x,
			gameObject.GetComponent<BoxCollider> ().size.y,
			gameObject.GetComponent<BoxCollider> ().size.z
			);
		var layer = gameObject.layer;

		NGUITools.Destroy (GetComponent<BoxCollider> ());

		// Children are captured before the panel and trigger are added, so only pre-existing
		// children become list items.
		var instantiatedChildren = new List<GameObject> ();
		foreach (Transform child in gameObject.transform) {
			instantiatedChildren.Add (child.gameObject);
		}

		// ScrollPanel
		var scrollPanel = NGUITools.AddChild (transform.gameObject).gameObject;
		scrollPanel.name = "ScrollPanel";
		var panel = scrollPanel.AddComponent<UIPanel> ();
		panel.generateNormals = false;
		panel.cullWhileDragging = false;
		panel.widgetsAreStatic = false;
		panel.showInPanelTool = false;
		panel.debugInfo = UIPanel.DebugInfo.Gizmos;
		panel.clipping = UIDrawCall.Clipping.AlphaClip;
		// A clip range of (0, 0, x, y) centers the window on the panel with the collider's width
		// and height.
		panel.clipRange = new Vector4 (0, 0, scrollArea.x, scrollArea.y);
		panel.alpha = 1;

		var draggable = scrollPanel.AddComponent<UIDraggablePanel> ();
		draggable.restrictWithinPanel = true;
		draggable.disableDragIfFits = true;
		draggable.dragEffect = UIDraggablePanel.DragEffect.MomentumAndSpring;
		draggable.smoothDragStart = true;
		// A scale of (0, 1, 0) limits dragging to the vertical axis; the zero wheel factor below
		// also ignores the scroll wheel.
		draggable.scale = new Vector3 (0, 1f, 0);
		draggable.scrollWheelFactor = 0f;
		draggable.momentumAmount = 35f;
		draggable.relativePositionOnReset = new Vector2 (0, 0.001f);
		draggable.repositionClipping = false;
		draggable.iOSDragEmulation = true;
		draggable.horizontalScrollBar = null;
		draggable.verticalScrollBar = null;
		draggable.showScrollBars = UIDraggablePanel.ShowCondition.OnlyIfNeeded;

		if (headerPrefab != null) {
			// The header sits under the scroll panel, so it moves with the rows.
			var header = NGUITools.AddChild (draggable.gameObject, headerPrefab);
		}

		// ScrollGrid
		var scrollGrid = NGUITools.AddChild (scrollPanel.gameObject);
		scrollGrid.name = "ScrollGrid";
		scrollGrid.transform.localPosition -= new Vector3 (0, topMargin, 0);
		var grid = scrollGrid.gameObject.AddComponent<UIGrid> ();
		grid.arrangement = UIGrid.Arrangement.Vertical;
		// With maxPerLine 0 and a vertical arrangement, rows stack in one column spaced by
		// cellHeight.
		grid.maxPerLine = 0;
		grid.cellWidth = 200f;
		grid.cellHeight = distance;
		grid.sorted = sorted;
		// Inactive items take no slot when the grid repositions.
		grid.hideInactive = true;

		// ScrollTrigger
		var scrollTrigger = NGUITools.AddChild (transform.gameObject);
		// The trigger is a sibling of the panel, not inside it, so it stays fixed while the
		// content scrolls and forwards drags to the panel.
		scrollTrigger.name = "ScrollTrigger";
		var trigger = scrollTrigger.gameObject.AddComponent<BoxCollider> ();
		trigger.size = scrollArea;
		trigger.isTrigger = true;
		var triggerDraggable = scrollTrigger.gameObject.AddComponent<UIDragPanelContents> ();
		triggerDraggable.draggablePanel = draggable;

		// Stored for AddItem, RemoveItem and the deferred reposition; the locals above shadow
		// these fields.
		this.grid = grid;
		this.draggable = draggable;

		if (instantiatedChildren.Count > 0) {
			instantiatedChildren.ForEach (c => AddInstantiatedItemToParent(c, grid.gameObject));
			ResetPosition ();
		}
	}

	/// <summary>
	/// Zeroing the local transform and copying the grid's layer leaves placement to the grid's
	/// Reposition.
	/// </summary>
	private void AddInstantiatedItemToParent(GameObject item, GameObject parent) {
		var t = item.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		item.layer = parent.layer;
		items.Add (item);
	}

	/// <summary>
	/// New items are not repositioned here; call ResetPosition after adding. The default name uses
	/// the list index, so the third item is "2-ListItem".
	/// </summary>
	public GameObject AddItem (GameObject prefab, string name = null) {
		var instance = NGUITools.AddChild (grid.gameObject, prefab.gameObject);
		items.Add (instance);
		if (string.IsNullOrEmpty (name)) {
			instance.name = items.IndexOf (instance) + "-ListItem";
		} else {
			instance.name = name;
		}
		return instance;
	}

	/// <summary>
	/// Unlike AddItem, this schedules a reposition itself.
	/// </summary>
	public void RemoveItem (GameObject instance) {
		items.Remove (instance);
		NGUITools.Destroy (instance.gameObject);
		ResetPosition ();
	}

	public void ResetPosition () {
		StartCoroutine (ResetPositionNow());
	}

	IEnumerator ResetPositionNow () {
		// Waiting for the end of the frame lets Destroy calls and newly added children settle
		// before the grid lays out and the panel snaps back.
		yield return new WaitForEndOfFrame ();
		grid.Reposition ();
		draggable.ResetPosition ();
	}

	/// <summary>
	/// Empties the list without a reposition.
	/// </summary>
	public void ClearItems () {
		for (var i = 0; i < items.Count; i++) {
			NGUITools.Destroy (items[i].gameObject);
		}
		items.Clear ();
	}
}
