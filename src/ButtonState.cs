/// <summary>
/// One state of a Button: what switching to it activates and deactivates.
/// </summary>
[System.Serializable]
public class ButtonState {
	public DynamicObject[] itemsToActivate;
	public DynamicObject[] itemsToDeactivate;
}
