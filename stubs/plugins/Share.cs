// Stand-in for the native share sheet (the share / twitter post) and the in-app web view.
// Nothing is posted or shown: what they are handed is recorded in Glb.Binding.opened.
public static class Share
{
	// "share: TEXT". Returns true as the sheet was opened.
	public static bool Post(string text)
	{
		Glb.Binding.opened.Add("share: " + text);
		return true;
	}
}

public static class WebView
{
	public static bool Visible;
	public static string Url;
	public static int Page;

	// Margins are pixels from each edge of the device screen.
	public static void Open(string url, int left, int top, int right, int bottom)
	{
		Url = url;
		Page = 0;
		Visible = true;
		Glb.Binding.opened.Add("webview: " + url + " (" + left + "," + top + "," + right + "," + bottom + ")");
	}

	public static void Scroll(int pages) { Page += pages; }

	public static void Close()
	{
		if (Visible)
		{
			Visible = false;
			Glb.Binding.opened.Add("webview: close");
		}
	}
}
