/*
 * Recognises a swipe while the finger is still moving. The first finger to begin is tracked
 * through SwipeID. Once it moves more than minMovement pixels from its start, the direction is
 * returned and SwipeID resets to -1. A double tap returns Attack before any swipe logic runs.
 */
using UnityEngine;

public class NewSwipeInputManager : IInputManager {
	
	public float minMovement;
	Vector2 StartPos;
	int SwipeID = -1;
	
	public NewSwipeInputManager ()
	{
		this.minMovement = 30f;
	}

	#region IInputManager implementation
	public InputAction GetInput ()
	{
		foreach (Touch T in Input.touches)
		{
			if (T.tapCount == 2) {
				return InputAction.Attack;
			}

			Vector2 TouchPos = T.position;

		    if (T.phase == TouchPhase.Began && SwipeID == -1)
		    {
		        SwipeID = T.fingerId;
		        StartPos = TouchPos;
		    }
		    else if (T.fingerId == SwipeID)
		    {
				Vector2 Delta = TouchPos - StartPos;

				if (T.phase == TouchPhase.Moved && Delta.magnitude > minMovement)
		        {
		            SwipeID = -1;
		 
		            // Right gives Hit2, left Hit, up Jump and down Slide. The dominant component
		            // cannot be zero here because the magnitude already exceeds minMovement.
		            if(Mathf.Abs(Delta.x) > Mathf.Abs(Delta.y))
		            {
						if (Delta.x > 0) {
							return InputAction.Hit2;
						} else if (Delta.x < 0) {
							return InputAction.Hit;
						}
		            }
		            else
		            {
						if (Delta.y > 0) {
							return InputAction.Jump;
						} else if (Delta.y < 0) {
							return InputAction.Slide;
						}
		            }
		        }
		        else if (T.phase == TouchPhase.Ended || T.phase == TouchPhase.Canceled)
		        {
		            SwipeID = -1;
		        }
		    }
		}

		return InputAction.Nothing;
	}
	#endregion
}
