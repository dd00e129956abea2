/*
 * Nested helper types of the partial gameSystem MonoBehaviour: plain records for pattern tables,
 * item-box picture ranges, integer points and rectangles, layout entries, input and shared state,
 * and key placement. ImgCtrl is the one type with behaviour. Req creates or updates a GameObject
 * carrying a GUITexture, and either snaps it to the target or starts iTween move, scale and colour
 * tweens. MoveCalc copies the object's live transform and colour back into the integer fields.
 * Exit destroys the object, so the next Req starts over with a new one.
 */
using UnityEngine;
using System;

/*
 * ゲームシステム
 */
public partial class gameSystem : MonoBehaviour {
	/// <summary>
	/// Constructor arguments are ints cast to short, so callers must keep cnt and both patterns
	/// within short range.
	/// </summary>
	private class PTN_DRAW {
		public short cnt;
		public short[] ptn = new short[2];

		public PTN_DRAW(int _cnt, int ptn1, int ptn2) {
			cnt = (short)_cnt;
			ptn[0] = (short)ptn1;
			ptn[1] = (short)ptn2;
		}
	}

	/// <summary>
	/// Has no constructor, so tbl and cut stay null until assigned.
	/// </summary>
	private class GCHR_PTN_CTRL {
		public PTN_DRAW[] tbl;
		public short[] cut;
		public short num;
		public short img;
		public short ptn_idx;
		public short ptn_cnt;
	}

	/// <summary>
	/// Omitted constructor arguments default to itemEd 0 and colIdx -1, but the parameterless
	/// constructor leaves colIdx at 0, not -1.
	/// </summary>
	private class ItemTbxPicChangeTbl {
		public int picCl;
		public int picOp;
		public int itemSt;
		public int itemEd;
		public int colIdx;

		public ItemTbxPicChangeTbl() {
		}

		public ItemTbxPicChangeTbl(int picCl, int picOp, int itemSt) {
			this.picCl = picCl;
			this.picOp = picOp;
			this.itemSt = itemSt;
			itemEd = 0;
			colIdx = -1;
		}

		public ItemTbxPicChangeTbl(int picCl, int picOp, int itemSt, int itemEd) {
			this.picCl = picCl;
			this.picOp = picOp;
			this.itemSt = itemSt;
			this.itemEd = itemEd;
			colIdx = -1;
		}

		public ItemTbxPicChangeTbl(int picCl, int picOp, int itemSt, int itemEd, int colIdx) {
			this.picCl = picCl;
			this.picOp = picOp;
			this.itemSt = itemSt;
			this.itemEd = itemEd;
			this.colIdx = colIdx;
		}
	}

	/// <summary>
	/// A class, not a struct, so assigning a Pos2Int shares the instance and writing x or y is seen
	/// by every holder.
	/// </summary>
	private class Pos2Int {
		public int x;
		public int y;

		public Pos2Int() {
			x = 0;
			y = 0;
		}

		public Pos2Int(int x, int y) {
			this.x = x;
			this.y = y;
		}
	}

	/// <summary>
	/// Mutable integer rectangle; the parameterless constructor gives an all-zero rect.
	/// </summary>
	private class RectInt {
		public int x;
		public int y;
		public int width;
		public int height;

		public RectInt() {
			x = 0;
			y = 0;
			width = 0;
			height = 0;
		}

		public RectInt(int x, int y, int width, int height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	/// <summary>
	/// Keeps current values (pos, sca, alp, rgb, color) apart from the requested targets (the Dst
	/// fields). The current values only match the targets after an immediate Req or after MoveCalc
	/// reads back a finished tween.
	/// </summary>
	private class ImgCtrl {
		public bool act;
		public string name;
		public Pos2Int pos;
		public Pos2Int sca;
		public int alp;
		public int rgb;
		public Color color;
		public Pos2Int posDst;
		public Pos2Int scaDst;
		public int alpDst;
		public int rgbDst;
		public float time;
		public string easeType;
		public GameObject gobj;

		/// <summary>
		/// rgb -1 has every bit set, which unpacks to white and matches the white color. sca starts
		/// at 0,0 until the first Req.
		/// </summary>
		public ImgCtrl() {
			act = false;
			name = string.Empty;
			pos = new Pos2Int(0, 0);
			sca = new Pos2Int(0, 0);
			alp = 100;
			rgb = -1;
			color = new Color(1f, 1f, 1f, 1f);
			posDst = new Pos2Int(0, 0);
			scaDst = new Pos2Int(0, 0);
			alpDst = 100;
			rgbDst = -1;
			time = 0f;
			easeType = "easeOutExpo";
			gobj = null;
		}

		/// <summary>
		/// Unpacks rgb and alp into a Color. With time &gt; 0 on an existing object it starts
		/// tweens and leaves the current fields unchanged. Otherwise it applies everything at once.
		/// </summary>
		public void Req(string name, Pos2Int pos, Pos2Int sca, int alp, int rgb, float time, string easeType) {
			Color reqColor;
			// Red is read from the bits above the shift by 16; GetRGBA and GetRGB shift by
			// the same constant, so the packing round-trips. Channels go from 0..255 to 0..1, and
			// alp is a percentage, e.g. alp 50 gives a = 0.5.
			reqColor.r = ((rgb >> 16) & 255) / 255f;
			reqColor.g = ((rgb >> 8) & 255) / 255f;
			reqColor.b = (rgb & 255) / 255f;
			reqColor.a = alp / 100f;

			// A null scale becomes 100,100 before being stored as both current and target scale.
			if (sca == null) {
				sca = new Pos2Int(100, 100);
			}

			act = true;
			this.name = name;
			// Only an immediate request (time 0 or less) overwrites the current fields. A timed
			// request leaves them for MoveCalc to update.
			if (time <= 0f) {
				this.pos = pos;
				this.sca = sca;
				this.alp = alp;
				this.rgb = rgb;
				color = reqColor;
			}
			// These store the caller's Pos2Int references. On an immediate request pos and posDst
			// become the same instance as the argument, so MoveCalc's later writes reach it too.
			posDst = pos;
			scaDst = sca;
			alpDst = alp;
			rgbDst = rgb;
			this.time = time;
			this.easeType = easeType;

			if (gobj != null) {
				// Each tween receives the same easeType and time, so move, scale and colour finish
				// together.
				if (time > 0f) {
					iTween.MoveTo(gobj, iTween.Hash("x", pos.x, "y", pos.y, "easetype", easeType, "time", time));
					iTween.ScaleTo(gobj, iTween.Hash("x", sca.x, "y", sca.y, "easetype", easeType, "time", time));
					iTween.ColorTo(gobj, iTween.Hash("color", reqColor, "easetype", easeType, "time", time));
				} else {
					gobj.transform.position = new Vector3(pos.x, pos.y, 0f);
					// The z scale is set to 0 here and in the creation branch.
					gobj.transform.localScale = new Vector3(sca.x, sca.y, 0f);
					gobj.GetComponent<GUITexture>().color = reqColor;
				}
			} else {
				// The first Req always snaps to the target, even when time > 0, because no object
				// exists to tween from.
				gobj = new GameObject();
				gobj.AddComponent<GUITexture>();
				gobj.transform.position = new Vector3(pos.x, pos.y, 0f);
				gobj.transform.localScale = new Vector3(sca.x, sca.y, 0f);
				gobj.GetComponent<GUITexture>().color = reqColor;
			}
			// The name is reset on every call, so a new name on a later Req renames the existing
			// object.
			gobj.name = "ImgCtrl_" + this.name;
		}

		public int GetRGBA() {
			// Each channel is truncated, not rounded: 0.5 becomes 127. Alpha goes in the byte at
			// the 24 shift.
			return ((int)(color.b * 255f) & 255)
				| (((int)(color.g * 255f) & 255) << 8)
				| (((int)(color.r * 255f) & 255) << 16)
				| (((int)(color.a * 255f) & 255) << 24);
		}

		/// <summary>
		/// Same packing as GetRGBA, but the top byte is forced to all ones with -16777216, so the
		/// result is always negative. For example, white returns -1, matching the constructor's
		/// default rgb.
		/// </summary>
		public int GetRGB() {
			return ((int)(color.b * 255f) & 255)
				| (((int)(color.g * 255f) & 255) << 8)
				| (((int)(color.r * 255f) & 255) << 16)
				| -16777216;
		}

		/// <summary>
		/// Truncates, so an alpha of 0.999 gives 99, not 100.
		/// </summary>
		public int GetAlpha() {
			return (int)(color.a * 100f);
		}

		/// <summary>
		/// Reads back tween progress; it does nothing before the first Req or after Exit. Position
		/// and scale are truncated to int, and rgb is rebuilt through GetRGB, so its top byte is
		/// always all ones.
		/// </summary>
		public void MoveCalc() {
			if (gobj != null) {
				// These writes change pos and sca in place, and those may be the caller's objects
				// or the Dst targets, because Req stored references rather than copies.
				pos.x = (int)gobj.transform.position.x;
				pos.y = (int)gobj.transform.position.y;
				sca.x = (int)gobj.transform.localScale.x;
				sca.y = (int)gobj.transform.localScale.y;
				color = gobj.GetComponent<GUITexture>().color;
				alp = GetAlpha();
				rgb = GetRGB();
			}
		}

		/// <summary>
		/// Nulling gobj makes the next Req build a fresh GameObject instead of tweening a destroyed
		/// one.
		/// </summary>
		public void Exit() {
			if (gobj != null) {
				UnityEngine.Object.Destroy(gobj);
				gobj = null;
			}
		}
	}

	/// <summary>
	/// type records which constructor built the item: 0 default, 1 plain placement, 2 pattern with
	/// key, 3 text, 4 w_ptn block. Overloads 2 and 4 differ only by having eight or seven int
	/// parameters.
	/// </summary>
	private class LayoutItem {
		public int type;
		public int ptn;
		public string str;
		public int x;
		public int y;
		public int scax;
		public int scay;
		public int alp;
		public int rgb;
		public int fsize;
		public int col;
		public int dtype;
		public int cols;
		public int key;

		/// <summary>
		/// Unlike ImgCtrl, rgb defaults to 100 here, not -1.
		/// </summary>
		public LayoutItem() {
			type = 0;
			ptn = 0;
			str = string.Empty;
			x = 0;
			y = 0;
			scax = 100;
			scay = 100;
			alp = 100;
			rgb = 100;
			fsize = 0;
			col = 0;
			dtype = 0;
			cols = 0;
			key = 0;
		}

		public LayoutItem(int x, int y, int scax, int scay, int alp, int rgb) {
			type = 1;
			ptn = 0;
			str = string.Empty;
			this.x = x;
			this.y = y;
			this.scax = scax;
			this.scay = scay;
			this.alp = alp;
			this.rgb = rgb;
			fsize = 0;
			col = 0;
			dtype = 0;
			cols = 0;
			key = 0;
		}

		/// <summary>
		/// type 2: pattern placement, carrying ptn and key along with position, scale, alpha and
		/// colour.
		/// </summary>
		public LayoutItem(int ptn, int x, int y, int scax, int scay, int alp, int rgb, int key) {
			type = 2;
			this.ptn = ptn;
			str = string.Empty;
			this.x = x;
			this.y = y;
			this.scax = scax;
			this.scay = scay;
			this.alp = alp;
			this.rgb = rgb;
			fsize = 0;
			col = 0;
			dtype = 0;
			cols = 0;
			this.key = key;
		}

		/// <summary>
		/// type 3: a text entry, where fsize, col, cols and dtype matter and scale, alpha and rgb
		/// keep their defaults.
		/// </summary>
		public LayoutItem(string str, int x, int y, int fsize, int col, int cols, int dtype) {
			type = 3;
			ptn = 0;
			this.str = str;
			this.x = x;
			this.y = y;
			scax = 100;
			scay = 100;
			alp = 100;
			rgb = 100;
			this.fsize = fsize;
			this.col = col;
			this.dtype = dtype;
			this.cols = cols;
			key = 0;
		}

		/// <summary>
		/// type 4: scax and scay hold the width and height w and h, not percentages, and alp is
		/// fixed at 100.
		/// </summary>
		public LayoutItem(int w_ptn, int x, int y, int w, int h, int rgb, int key) {
			type = 4;
			ptn = w_ptn;
			str = string.Empty;
			this.x = x;
			this.y = y;
			scax = w;
			scay = h;
			alp = 100;
			this.rgb = rgb;
			fsize = 0;
			col = 0;
			dtype = 0;
			cols = 0;
			this.key = key;
		}
	}

	/// <summary>
	/// value holds at most 16 entries. value_cnt says how many are in use.
	/// </summary>
	public class VersionData {
		public string label;
		public int value_cnt;
		public int[] value = new int[16];

		public VersionData() {
			clear();
		}

		/// <summary>
		/// Resets label and the count only; old numbers stay in value until overwritten.
		/// </summary>
		public void clear() {
			label = string.Empty;
			value_cnt = 0;
		}
	}

	private partial class SHARED_DATA {
		public long menuKeyChk;
		public long analog_key_dir_flg;
		public long analog_key_dir_flg_old;
		public float sound_main_vol;
		public int sound_init_flg;
		public int se_not_req;
		public int sound_all_stop_flg;
		public int _soundFlg;
		public int bgm_no;
		public int bgm_wait;
		public int offwidth;
		public int offheight;
		public int err_code;
		public int enable_vol;
		public int dialog_put_flg;
		public int crack_flg;
		public int spc_record_flg;
		public int touch_sensor_flg;
		public int sys_key_req_wait;
		public int analog_gage_y;
		public int analog_key_dir_idx_old;
		public int spr_req_cnt;
		public int frate_high;
		public int system_nor_font;
		public int system_small_font;
		public int system_font;
		public int sys_window_flg;
		public int syswindow_key_on_wait;
		public int chr_key_icon_flg;
		public int key_spr_not_draw;
		public int not_chg_bgm;
		public int menu_select_flg;
		public int StringEdgeFlg;
		public int texture_spr_zoom;
		public int main_menu_flg;
		public int menu_str_num;
		public int menu_spr_start_no;
		public int sys_spc_col_flg;
		public int sys_2d_ofs_x;
		public int sys_2d_ofs_y;
		public int fill_tex_no;
		public int map_write_texture;
		public int old_color_r;
		public int old_color_g;
		public int old_color_b;
		public int old_color_a;
		public int now_col;
		public int now_alpha;
		public int draw_string_add_x;
		public int code_string_add_x_w;
		public int sys_flag_3gs;
		public int dl_file_per;
		public int dl_file_mode;
		public int chg_bgm;
		public int scr_bgm_stop;
		public int menu_one_select;
		public int _cur_sel_wait;
		public int _selNum;
		public int _cur_next;
		public int _cur;
		public int not_sel_cnt;
		public int key_off_stop_cnt;
		public int menu_timer;
		public int key_deg;
		public int efe_pri;
		public int eve_skip_adr;
		public int kyu_timer;
		public int btl_scr_ofs_x;
		public int btl_scr_ofs_x_sub;
		public int btl_scr_ofs_spd;
		public short cut_cen_idx;
		public short draw_counter;
		public short efe_req_idx_start;
		public sbyte alpha_mode;
		public sbyte back_shake;
		public sbyte pause_flg;
		public sbyte scr_bgm_set_flg;
		public sbyte system_key_wait;
		public bool gamIniFlg;
		public sbyte sprite_hanten_flg;
		public sbyte effect_data_num;
		public sbyte now_effect_draw_flg;
		public sbyte efe_chr_draw_flg;
		public sbyte wait_ofs;
		public sbyte draw_3d_flg;
		public sbyte effect_req_cnt;
		/// <summary>
		/// Fixed-size buffers allocated once per instance. The four efe_buff_data arrays share a
		/// length of 200, so one index addresses the same entry in each.
		/// </summary>
		public int[] all_img = new int[256];
		public int[] analog_gage_x_w = new int[4];
		public int[] analog_gage_y_w = new int[4];
		public int[] sys_tex_font = new int[17];
		public short[] efe_buff_data_x = new short[200];
		public short[] efe_buff_data_y = new short[200];
		public short[] efe_buff_data_z = new short[200];
		public short[] efe_buff_data_flg = new short[200];
		/// <summary>
		/// KeyOfs is a class, so these 11 slots start null and must be filled before use.
		/// </summary>
		public KeyOfs[] key_disp_ofs = new KeyOfs[11];
		public short[] one_draw_efe_idx = new short[35];
		public short[] efe_buff_data_efe_no = new short[200];
	}

	/// <summary>
	/// Two short offsets with no constructor; both default to 0.
	/// </summary>
	private class KeyOfs {
		public short ofsX;
		public short ofsY;
	}

	private class KeyPos {
		public short posX;
		public short posY;
		public short sizX;
		public short sizY;
		public short ofsX;
		public short ofsY;
		public short hitX;
		public short hitY;
		public short minX;
		public short minY;
		public short maxX;
		public short maxY;
		public short areaL;
		public short areaR;
		public short areaU;
		public short areaD;
		public short[] rendou;

		/// <summary>
		/// Each int is cast to short. rendou is kept as the caller's array reference, not copied.
		/// </summary>
		public KeyPos(int posX, int posY, int sizX, int sizY, int ofsX, int ofsY, int hitX, int hitY, int minX, int minY, int maxX, int maxY, int areaL, int areaR, int areaU, int areaD, short[] rendou) {
			this.posX = (short)posX;
			this.posY = (short)posY;
			this.sizX = (short)sizX;
			this.sizY = (short)sizY;
			this.ofsX = (short)ofsX;
			this.ofsY = (short)ofsY;
			this.hitX = (short)hitX;
			this.hitY = (short)hitY;
			this.minX = (short)minX;
			this.minY = (short)minY;
			this.maxX = (short)maxX;
			this.maxY = (short)maxY;
			this.areaL = (short)areaL;
			this.areaR = (short)areaR;
			this.areaU = (short)areaU;
			this.areaD = (short)areaD;
			this.rendou = rendou;
		}
	}

	/// <summary>
	/// No constructor: col defaults to all-zero (transparent black) and str to null.
	/// </summary>
	private class FontStrReqPos {
		public float x;
		public float y;
		public float r;
		public float b;
		public Color col;
		public int flg;
		public string str;
		public int cx;
		public int cy;
		public int cw;
		public int ch;
		public int font_idx;
	}

	public partial class KATAMUKI {
		public float x;
		public float y;
		public float z;
		public int init_wait;

		/// <summary>
		/// All three axes and init_wait start at zero.
		/// </summary>
		public KATAMUKI() {
			x = y = z = 0f;
			init_wait = 0;
		}
	}

	public partial class GameWork {
		public long analog_key_dir_flg;
		public long analog_key_dir_flg_old;
		public int analog_key_dir_idx;
		public int analog_key_dir_idx_old;
		public int key_deg;
		public int key_dis;
		public int analog_gage_x;
		public int analog_gage_y;
		public int analog_gage_x_w;
		public int analog_gage_y_w;
		public string msg;
		public long key_buff;
		public long key;
		public long key_trg;
		public int gameMode;
		public long up_key;

		/// <summary>
		/// Only the analog fields are set explicitly; the key fields, gameMode and up_key take
		/// default zero, and msg stays null.
		/// </summary>
		public GameWork() {
			analog_key_dir_flg = 0L;
			analog_key_dir_flg_old = 0L;
			analog_key_dir_idx = 0;
			analog_key_dir_idx_old = 0;
			analog_gage_x = analog_gage_y = analog_gage_x_w = analog_gage_y_w = 0;
		}
	}

	/// <summary>
	/// Plain request record with no constructor; ani_name is null until set.
	/// </summary>
	public class ObjAniReq {
		public int obj_idx;
		public int mode;
		public int wait;
		public float fade_time;
		public string ani_name;
	}
}
