/// <summary>
/// Closes windows: hides the window, drops its connections and runs its close action.
/// </summary>
public class WindowManager
{
	public static readonly WindowManager instance = new WindowManager();

	public void CloseWindow(Window window)
	{
		window.Hide();
		window.connectionCollector.DisconnectAll();
		if (window.onClose != null)
			window.onClose();
	}
}
