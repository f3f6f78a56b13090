/// <summary>
/// Static holder for the App, which App.Awake stores into mApp.
/// </summary>
public class Data
{
	public static App mApp;
}
