// Stand-in for the native plugin bridge (Glb.Binding): storage path, version, tamper check, billing, web pages, push notifications and analytics of the device build.
// Nothing is paid, signed or sent here: billing answers "unpaid", the tamper check can't verify the install, and web requests are only recorded in `opened`.
using System.Collections.Generic;
using System.IO;

public partial class Glb
{
	public class Binding
	{
		// ---- storage and identity ----

		static string mem_path_str = Path.Combine(Directory.GetCurrentDirectory(), "save") + "/";

		// The folder the game saves into and keeps its data files in. The host sets it; it always ends in '/'.
		// As on the device, the folder exists once it is handed out.
		public static string mem_path
		{
			get
			{
				Directory.CreateDirectory(mem_path_str);
				return mem_path_str;
			}
			set
			{
				string s = value;
				if (!s.EndsWith("/") && !s.EndsWith("\\"))
				{
					s += "/";
				}
				mem_path_str = s;
			}
		}

		public static string package_name = "com.example.gamesystem";

		public static string ver_str_get() { return "1.0.0"; }

		public static string model_name_get() { return "Desktop"; }

		public static void exe_plugin_init() { }
		public static void exe_plugin_end() { }

		// The storage is readable.
		public static bool sdcard_read_chk() { return true; }

		// The network is reachable (the local stand-in server).
		public static bool netWorkCheck() { return true; }

		// Tamper check: 0 means a verified install. The stand-in can't verify it, so it reports nonzero.
		public static int crack_chk() { return 1; }

		// Not an xplay device, and no xplay keys.
		public static int xplay_chk() { return 0; }
		public static int xplay_key_chk() { return 0; }

		// ---- billing: nothing is ever bought ----

		static int point_max = 0;
		static int point_shown = 0;
		static int point_pending = 0;

		public static void priritec_plugin_init() { }
		public static void priritec_plugin_end() { }
		public static void priritec_plugin_reset() { }

		public static void priritec_point_max_set(int max) { point_max = max; }

		// Starts a purchase / a purchase check: no store, so nothing happens.
		public static void priritec_point_buy() { }
		public static void priritec_point_chk() { }

		// -1: no purchase dialog is open.
		public static int priritec_point_dialog() { return -1; }

		// Points bought since the last call: none, unless a test credited some.
		public static int user_priritec_point_add_get()
		{
			int add = point_pending;
			point_pending = 0;
			return add;
		}

		// The game reports its current point total.
		public static void user_priritec_point_update(int point) { point_shown = point; }

		// Whether the item (e.g. ad removal) was bought: never.
		public static bool priritec_buy_item_chk(string item_id) { return false; }

		// For tests only: the next purchase the game completes reports these points as bought.
		public static void test_credit_points(int point)
		{
			point_pending += point;
			if (point_max > 0 && point_pending > point_max)
			{
				point_pending = point_max;
			}
		}

		// ---- web pages, contact form, news window: recorded, not opened ----

		// Every request, in order: "url | err_url", "otoiawase:ID", "news:X,Y", "news:release".
		public static List<string> opened = new List<string>();

		public static int jump_web_page2(string url, string err_url)
		{
			opened.Add(url + " | " + err_url);
			return 0;
		}

		public static void otoiawase_req(string id) { opened.Add("otoiawase:" + id); }

		public static void news_req(int x, int y) { opened.Add("news:" + x + "," + y); }

		public static void news_release() { opened.Add("news:release"); }

		// ---- push notifications: nothing is scheduled; the on/off registration is kept as the device keeps it ----

		// Registered = the file "gcm_on" exists in mem_path (it outlives a restart, like the device's setting).
		public static bool gcm_stat_get() { return File.Exists(mem_path + "gcm_on"); }
		public static void gcm_start() { }
		public static void gcm_add()
		{
			File.WriteAllText(mem_path + "gcm_on", "1");
			opened.Add("gcm: on");
		}
		public static void gcm_delete()
		{
			File.Delete(mem_path + "gcm_on");
			opened.Add("gcm: off");
		}
		public static void gcm_alarm() { }

		// ---- analytics: nothing is sent ----

		public static void analytics_create() { }
		public static void analytics_destroy() { }
		public static void analytics_send(string category, string action, string label, long value) { }
	}
}
