/*
 * Detects swipes on the first touch only. An action is returned once the moving finger passes
 * swipeDistance pixels from its start while staying within swipeLimitation pixels on the other
 * axis. Began arms detection through touchStarted, and Ended, Canceled or a fired swipe clears it,
 * so one gesture yields one action. Directions are tested left, right, up, down, which give Hit,
 * Attack, Jump and Slide.
 */
using UnityEngine;
 
public enum SwipeDirection {
	Left, 
	Right, 
	Top, 
	Down
}

public class OldAndroidAndIphoneInputManager : IInputManager {
	private Vector3 touchStartPos;
	private bool touchStarted = false;
	private float swipeDistance = 30;
	private float swipeLimitation = 300;
	/// <summary>
	/// Sets the same values as the field initializers.
	/// </summary>
	public OldAndroidAndIphoneInputManager() {
		swipeDistance = 30;
		swipeLimitation = 300;
	}
	
	public InputAction GetInput() {
		
		if (Input.touchCount>0) {
			var touch = Input.touches[0];
			
			switch (touch.phase) {
			case TouchPhase.Began:
				touchStarted = true;
				touchStartPos = touch.position;
				break;
				
			case TouchPhase.Canceled:
				touchStarted = false;
				break;
				
			case TouchPhase.Stationary:
				break;
				
			case TouchPhase.Ended:
				touchStarted = false;
				break;
				
			case TouchPhase.Moved:
				if (touchStarted) {
					if(this.DidSwipe(SwipeDirection.Left, touch)) {
						touchStarted = false;
						return InputAction.Hit;
					} else if(this.DidSwipe(SwipeDirection.Right, touch)) {
						touchStarted = false;
						return InputAction.Attack;
					} else if(this.DidSwipe(SwipeDirection.Top, touch)) {
						touchStarted = false;
						return InputAction.Jump;
					} else if(this.DidSwipe(SwipeDirection.Down, touch)) {
						touchStarted = false;
						return InputAction.Slide;
					}
				} 
				break;
				
			default:
				break;
			}
		}
	
		return InputAction.Nothing;
	}
	
	/// <summary>
	/// Example: a touch starting at (100, 100) that moves to (60, 150) counts as Left, because 60
	/// is below 70 and 150 lies between -200 and 400.
	/// </summary>
	private bool DidSwipe(SwipeDirection swipeDir, Touch currentTouch) {
		
		switch (swipeDir) {
		case SwipeDirection.Left:
			if (currentTouch.position.x < (touchStartPos.x - swipeDistance) &&
			    (currentTouch.position.y < touchStartPos.y + swipeLimitation)&&
			    currentTouch.position.y > touchStartPos.y - swipeLimitation) {
				return true;
			}
			break;
		case SwipeDirection.Right:
			if (currentTouch.position.x > (touchStartPos.x + swipeDistance) &&
			    currentTouch.position.y < touchStartPos.y + swipeLimitation &&
			    currentTouch.position.y > touchStartPos.y - swipeLimitation) {
				return true;
			}
			break;
		case SwipeDirection.Top:
			if (currentTouch.position.y > (touchStartPos.y + swipeDistance) &&
			    currentTouch.position.x < touchStartPos.x + swipeLimitation&&
			    currentTouch.position.x > touchStartPos.x - swipeLimitation) {
				return true;
			}
			break;
		case SwipeDirection.Down:
			if (currentTouch.position.y < (touchStartPos.y - swipeDistance) &&
			    currentTouch.position.x < touchStartPos.x + swipeLimitation&&
			    currentTouch.position.x > touchStartPos.x - swipeLimitation) {
				return true;
			}
			break;
		default:
			return false;
		}
		return false;
	}
}
