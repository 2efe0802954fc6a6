/// <summary>
/// Named input actions; Nothing is the first value and the enum's zero default.
/// </summary>
public enum InputAction {
	Nothing, Jump, Slide, Hit, Hit2, Attack
}
