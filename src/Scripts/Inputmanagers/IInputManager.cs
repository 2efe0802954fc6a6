/// <summary>
/// An input source; GetInput returns the current InputAction.
/// </summary>
public interface IInputManager {
	InputAction GetInput();
}
