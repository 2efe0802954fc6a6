/*
 * Reads keys and mouse buttons pressed this frame: Space is Jump, C Slide, left mouse Hit, right
 * mouse Hit2 and F Attack. When several are pressed, the first in that order wins.
 */
using UnityEngine;

public class WindowsInputManager : IInputManager {
	public InputAction GetInput() {
		InputAction retVal = InputAction.Nothing;
		
		if (Input.GetKeyDown(KeyCode.Space)) {
			retVal = InputAction.Jump;
		} else if (Input.GetKeyDown(KeyCode.C)) {
			retVal = InputAction.Slide;
		} else if (Input.GetKeyDown(KeyCode.Mouse0)) {
			retVal = InputAction.Hit;
		} else if (Input.GetKeyDown(KeyCode.Mouse1)) {
			retVal = InputAction.Hit2;
		} else if (Input.GetKeyDown(KeyCode.F)) {
			retVal = InputAction.Attack;
		}
		
		return retVal;
	}
}
