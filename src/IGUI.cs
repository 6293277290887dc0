/// <summary>
/// GUIDrawer calls OnDGUI on each pass; sizeChanged is true after the screen size changed.
/// </summary>
public interface IGUI
{
	void OnDGUI(bool sizeChanged);
}
