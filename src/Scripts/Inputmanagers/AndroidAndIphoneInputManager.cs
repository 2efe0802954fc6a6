/*
 * Maps a finished touch gesture to an action. Began records the start time and position. On Ended,
 * a gesture shorter than maxSwipeTime and longer than minSwipeDist is classed by its dominant
 * axis: right gives Attack, left Hit, up Jump and down Slide.
 */
using UnityEngine;

public class AndroidAndIphoneInputManager : IInputManager {
	private Vector2 fingerStartPos = Vector2.zero;

	private bool isSwipe = false;
	private float fingerStartTime = 0.0f;
	private float minSwipeDist = 10.0f;
	private float maxSwipeTime = 5.0f;
	
	public InputAction GetInput() {
		InputAction retVal = InputAction.Nothing;
		
		if (Input.touchCount > 0) {
			// One set of start fields is shared by all fingers, so a second touch beginning
			// overwrites the first. If several touches end in the same frame, the last one checked
			// decides retVal.
			foreach (Touch touch in Input.touches) {
				switch (touch.phase) {
				case TouchPhase.Began :
					isSwipe = true;
					fingerStartTime = Time.time;
					fingerStartPos = touch.position;
					break;
				case TouchPhase.Canceled :
					isSwipe = false;
					break;
				case TouchPhase.Ended :
					float gestureTime = Time.time - fingerStartTime;
					float gestureDist = (touch.position - fingerStartPos).magnitude;
					
					if (isSwipe && gestureTime < maxSwipeTime && gestureDist > minSwipeDist) {
						Vector2 direction = touch.position - fingerStartPos;
                        // A tie, where the absolute x equals the absolute y, falls to the vertical
                        // branch.
                        if(Mathf.Abs(direction.x) > Mathf.Abs(direction.y)) {
                            // horizontal

						    Vector2 swipeType = Vector2.right * Mathf.Sign(direction.x);
						
						    if(swipeType.x > 0) {
							    retVal = InputAction.Attack;
						    } else {
							    retVal = InputAction.Hit;
                            }
                        } else {
                            // vertical
                            Vector2 swipeType = Vector2.up * Mathf.Sign(direction.y);

                            if(swipeType.y > 0) {
                                retVal = InputAction.Jump;
                            } else {
                                retVal = InputAction.Slide;
                            }
                        }
					}
					break;
				}
			}
		}
		return retVal;
	}
}
