// Stand-in for the native text field (TextInput, the name-entry input field): holds the text; the host types into it with TextInput.Type.
public class TextInput
{
	// The field's character limit (the game says "up to 5 characters" and stores at most 19 UTF-8 bytes).
	public const int CHAR_LIMIT = 5;

	// Name-entry step, owned by the game: 0 pick a member, 1 edit the name, 2 confirm.
	public static int Mode;
	public static string InputText = string.Empty;
	// Whether the field is shown and accepts input.
	public static bool Active;
	// Whether the keyboard is open on the field.
	public static bool Focused;

	static bool created;
	static string default_text = string.Empty;

	// The text the field starts from; setting it resets the field to it.
	public static string DefaultText
	{
		get { return default_text; }
		set
		{
			default_text = value == null ? string.Empty : value;
			InputText = default_text;
		}
	}

	// Creates the field holding the given name.
	public static void Init(string text)
	{
		created = true;
		Active = true;
		Focused = false;
		DefaultText = text;
	}

	// Removes the field.
	public static void Delete()
	{
		created = false;
		Active = false;
		Focused = false;
		InputText = string.Empty;
		default_text = string.Empty;
	}

	// Opens / closes the keyboard on the field.
	public static void OnInputField()
	{
		if (created && Active) Focused = true;
	}

	public static void OffInputField()
	{
		Focused = false;
	}

	// True when the text can be used as a name: not empty, at most CHAR_LIMIT characters, and only characters
	// the game's font and save hold (no control characters, no characters outside the basic plane such as emoji).
	public static bool CheckString(string str)
	{
		if (string.IsNullOrEmpty(str)) return false;
		if (str.Length > CHAR_LIMIT) return false;
		for (int i = 0; i < str.Length; i++)
		{
			char c = str[i];
			if (char.IsControl(c) || char.IsSurrogate(c)) return false;
		}
		return true;
	}

	// Host: the user taps the field and types `text`, which replaces its content (cut at CHAR_LIMIT characters).
	// Only while the field is shown in the edit step; returns whether the text went in.
	public static bool Type(string text)
	{
		if (!created || !Active || Mode != 1) return false;
		Focused = true;
		if (text == null) text = string.Empty;
		if (text.Length > CHAR_LIMIT) text = text.Substring(0, CHAR_LIMIT);
		InputText = text;
		return true;
	}
}
