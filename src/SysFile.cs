using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

/// <summary>
/// Reader of the game's named data files (the class of gameSystem.sysFile). The data lives in the
/// downloaded archives dataNN.&lt;ext&gt; (and split parts XPPdataNN.bin) in the data folder, each a
/// zip archive; fread_buff returns the bytes of the entry with the given name from whichever
/// archive holds it.
/// </summary>
public class SysFile
{
	public string path;										// データフォルダ (mem_path / sdcard_path)

	private string index_path;								// index を作ったフォルダ
	private Dictionary<string, string> index;				// エントリ名 -> アーカイブ

	/// <summary>
	/// Reads the entry name. An entry matches on its full name, its file name, or its file name
	/// without extension. Returns null with len 0 when no archive holds it. japan is accepted for
	/// the callers' signature; the archives hold a single language.
	/// </summary>
	public byte[] fread_buff(string name, out int len, bool japan)
	{
		byte[] buf = null;
		len = 0;

		if (name == null || path == null) {
			return null;
		}
		if (index == null || index_path != path || !index.ContainsKey(name)) {
			make_index();
		}
		string arc;
		if (!index.TryGetValue(name, out arc)) {
			return null;
		}
		try {
			using (ZipArchive zip = ZipFile.OpenRead(arc)) {
				ZipArchiveEntry ent = find_entry(zip, name);
				if (ent == null) {
					return null;
				}
				using (Stream st = ent.Open())
				using (MemoryStream ms = new MemoryStream()) {
					st.CopyTo(ms);
					buf = ms.ToArray();
				}
			}
		} catch (Exception e) {
			return null;
		}
		len = buf.Length;
		return buf;
	}

	private static ZipArchiveEntry find_entry(ZipArchive zip, string name)
	{
		foreach (ZipArchiveEntry ent in zip.Entries) {
			if (entry_match(ent.FullName, name)) {
				return ent;
			}
		}
		return null;
	}

	private static bool entry_match(string full, string name)
	{
		string f = full.Replace('\\', '/');
		if (f == name) {
			return true;
		}
		string fn = Path.GetFileName(f);
		return fn == name || Path.GetFileNameWithoutExtension(fn) == name;
	}

	private void make_index()
	{
		index = new Dictionary<string, string>();
		index_path = path;
		string[] files;
		try {
			if (!Directory.Exists(path)) {
				return;
			}
			files = Directory.GetFiles(path);
		} catch (Exception e) {
			return;
		}
		Array.Sort(files, StringComparer.Ordinal);
		foreach (string file in files) {
			string fn = Path.GetFileName(file);
			// dataNN.<ext> and XPPdataNN.bin; the _hs.bin files are the MD5s.
			if (fn.EndsWith("_hs.bin") || !(fn.StartsWith("data") || (fn.StartsWith("X") && fn.Contains("data")))) {
				continue;
			}
			try {
				using (ZipArchive zip = ZipFile.OpenRead(file)) {
					foreach (ZipArchiveEntry ent in zip.Entries) {
						if (ent.FullName.EndsWith("/")) {
							continue;
						}
						string f = ent.FullName.Replace('\\', '/');
						string en = Path.GetFileName(f);
						string[] keys = { f, en, Path.GetFileNameWithoutExtension(en) };
						foreach (string k in keys) {
							if (!index.ContainsKey(k)) {
								index[k] = file;
							}
						}
					}
				}
			} catch (Exception e) {
				// not an archive
			}
		}
	}
}
