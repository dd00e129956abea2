using UnityEngine;
using System.Collections.Generic;

public partial class gameSystem
{
	//----------------------------------------------------------
	//	文字・フォント
	//----------------------------------------------------------
	// 日本語表示 (false なら e_ で始まる英語の表を使う)
	bool japan = true;
	// 現在のフォントサイズ (22 が基準: set_font_type で設定)
	int font_size;
	// setFont で切り替える前のフォントサイズ
	int old_font_size;
	// 動的フォント文字列の描画リクエスト (req_cnt -> 位置)
	private Dictionary<int, FontStrReqPos> font_str_req_dict;

	//----------------------------------------------------------
	//	メニュー
	//----------------------------------------------------------
	// menu_func_tbl の積まれている段数
	int delegate_idx;
	// menu_exec で実行中の関数 (0 ctrl, 1 draw, 2 ret)
	int menu_func_exec_idx;
	// メニューから戻るときの要求・キャンセル
	int menu_ret_cancel_flg;
	int menu_ret_req_flg;
	// 決定・戻るの連続入力を防ぐ待ち
	int menu_ok_wait;
	// 戻るキーを有効にする
	int back_enable_flg;
	// メニュー項目の名前パターンと名前枠の種類 (2 つで 1 項目)
	int[] menu_koumoku_name_tbl;

	// ウィンドウの枠 (window_draw のモード)
	public const int SYS_WINDOW_FRAME1 = 32;		// ついたて (0x20): gameSystem.21.cs の同じ一覧枠 (71,156,818,364) が KEY_DIR_18
	public const int SYS_WINDOW_FRAME2W = 1024;		// システムボタン3 (0x400): 名前枠 (col 2) と同じ
	public const int SYS_WINDOW_FRAME4 = 48;		// 小ボタン (0x10 が先に効く) 上部の枠。画像番号としては KEY_DIR_SHARP (農園で読む set 画像)

	//----------------------------------------------------------
	//	システムメニューのカーソル (ゲームパッド・iCade)
	//----------------------------------------------------------
	int sys_menu_csr_add_x;
	int sys_menu_csr_add_y;
	int sys_menu_csr_add_x_old;
	int sys_menu_csr_add_y_old;
	// 0 なし, 1 決定押し, 2 押し処理済み, -1 離し
	int sys_menu_csr_select;
	int sys_menu_csr_select_idx;
	// 戻る・メニューのボタンが押された
	bool code_escape_on;
	bool code_menu_on;
	bool l_code_escape_on;
	// トラックボールの入力
	int trb_button_ret;
	int map_trb_button_ret;

	//----------------------------------------------------------
	//	ダイアログ
	//----------------------------------------------------------
	// 0 ならダイアログはフレームの最初、それ以外はフレームの最後に描く
	int dialog_draw_out;
	// ダイアログが見るこのフレームのトリガー
	long dialog_trg;
	// sys_dialog_req で積まれたダイアログ
	string sys_dialog_titile = string.Empty;
	string sys_dialog_msg = string.Empty;
	// はい・いいえ
	static string[] ask_str;
	static string[] ask_str2;
	// 戦闘から離脱の選択肢
	static string[] esc_ask_str;

	// お礼ダイアログ
	string codeThanksDialog = string.Empty;
	float timerThanksDialog;
	int phaThanksDialog;

	//----------------------------------------------------------
	//	メッセージ
	//----------------------------------------------------------
	// メッセージ送りの待ち
	int msg_skip_wait;
	// メッセージ表示中 (毎フレーム減る)
	int msg_show_flg;

	//----------------------------------------------------------
	//	通知バナー
	//----------------------------------------------------------
	int notify_pha;
	int notify_req_idx;
	int notify_req_cnt;
	int notify_draw_idx;
	string notify_draw_tit;
	string notify_draw_mes;
	bool notify_pause;
	int notify_x;
	int notify_y;
	int notify_w;
	int notify_h;
	int notify_th;
	int notify_mh;
	int notify_dy;
	int notify_spd;
	int notify_wait;

	//----------------------------------------------------------
	//	利用規約 (EULA)
	//----------------------------------------------------------
	int eula_wait;
	int keyButtonEula;
	// タイトルで選ばれた項目 (規約の後で続ける)
	int selNumMemEula;
	string[] eula_qes_msg_str;
	string[] e_eula_qes_msg_str;
	string[] eula_qes_str;
	string[] e_eula_qes_str;

	//----------------------------------------------------------
	//	オプション
	//----------------------------------------------------------
	// 表示順の項目 -> 項目番号
	int[] opt_dat_idx;
	// 項目ごとの値の数
	int[] opt_idx_cnt;
	// 項目名
	string[] opt_idx_str;
	// 項目ごとの値の名前
	string[][] opt_dat_str;
	// 説明 (1 項目 3 行)
	string[] opt_setumei_tbl;
	// 変更を数えるオプション {sys_save 番号, sys_save 番号, 規則, ...} 最後は -1
	int[][] opt_chg_chk_tbl;

	//----------------------------------------------------------
	//	表・文字列
	//----------------------------------------------------------
	// 仲間の初期名
	string[] chr_name_tbl;
	// プロローグ {行の種類, 文字列}
	string[][] prologue2_str;
	// 紹介文
	string[] shokai_msg_str;
	// タイトルの new 表示の画像パターン
	short[] title_new_ptn;
	// アイコン番号 {アイコン, 開始アイテム番号, 終了アイテム番号}
	int[,] item_icon_idx_tbl;
	// 図鑑の解放条件 {種類 (0 変数, 1 フラグ), 番号, 値} 
	int[] mon_zukan_kaihou_tbl;

	// 宝箱の画像切り替え
	int[] itemNumTbxTbl = new int[KEY_DIR_18];	// 画面内の宝箱のアイテム番号
	int itemNumTbxTblMax;
	private ItemTbxPicChangeTbl[] itemTbxPicChangeTbl;

	//-------------------------------------------------------------------------
	// 文字列の幅 (現在のフォント)
	//-------------------------------------------------------------------------
	int get_str_width(string str)
	{
		return str_getWidth(str);
	}

	//-------------------------------------------------------------------------
	// 文字列 str の idx から数値を 1 つ読む
	// end_str のどれかの文字で止まり、その文字を app.str_end_cod に、次の位置を app.str_num_idx に入れる。
	// 数字の前の '(' などは読み飛ばす。小数部は app.str_num_dec / app.str_num_car (3.5 なら 5 / 10)。
	// 数字が 1 つもなければ def を返す。
	//-------------------------------------------------------------------------
	int str_num_get(GameLib app, string str, int idx, string end_str, int def = 0)
	{
		int num = 0;
		int keta = 0;
		int sign = 1;
		bool dec_flg = false;
		char c;

		app.str_num_dec = 0;
		app.str_num_car = 1;
		app.str_end_cod = '\0';
		for (; idx < str.Length; idx++) {
			c = str[idx];
			if (end_str.IndexOf(c) >= 0) {
				app.str_end_cod = c;
				idx++;
				break;
			}
			if (c >= '0' && c <= '9') {
				if (dec_flg) {
					app.str_num_dec = app.str_num_dec * 10 + (c - '0');
					app.str_num_car *= 10;
				} else {
					num = num * 10 + (c - '0');
					keta++;
				}
			} else if (c == '-' && keta == 0) {
				sign = -1;
			} else if (c == '.' && keta > 0) {
				dec_flg = true;
			}
		}
		app.str_num_idx = idx;
		if (keta == 0) {
			return def;
		}
		return num * sign;
	}

	//-------------------------------------------------------------------------
	// 選択カーソル
	//-------------------------------------------------------------------------
	void sel_ctrl_init(GameLib app, int mode, int pos, int max)
	{
		// TODO(issue 4)
	}

	void sel_ctrl_sub_init(GameLib app, int mode, int pos, int max, int line, int loop)
	{
		// TODO(issue 4)
	}

	int sel_ctrl(GameLib app)
	{
		// TODO(issue 4)
		return 0;
	}

	//-------------------------------------------------------------------------
	// メッセージの文字描画
	//-------------------------------------------------------------------------
	void code_string_draw(GameLib app, string str, int x, int y, int col, int center, int type)
	{
		// TODO(issue 4)
	}

	// 数値を文字列に (%W)
	string NumKeta(GameLib app, int num, int speed_flg)
	{
		// TODO(issue 4)
		return num.ToString();
	}

	// 文字列変数 (%w)
	string StrKeta(GameLib app, string str, int speed_flg)
	{
		// TODO(issue 4)
		return str;
	}

	//-------------------------------------------------------------------------
	// メッセージ・イベント
	//-------------------------------------------------------------------------
	void char_make_ctrl(GameLib app)
	{
		// TODO(issue 5)
	}

	// %j・%c のコマンド名 (app.msg_cmd_str) と数値 (app.msg_num, app.msg_num_cnt) を読む
	void msg_cmd_get(GameLib app, string str, int idx, string end_str)
	{
		// TODO(issue 5)
	}

	// メッセージウインドウの表示処理 (ゲーム中用): 表示中なら 0 以外
	int msg_game_ctrl(GameLib app)
	{
		// TODO(issue 5)
		return 0;
	}

	// Shift-JIS の変換表
	void sjis_tbl_set()
	{
		// TODO(issue 3)
	}

	//-------------------------------------------------------------------------
	// 利用規約
	//-------------------------------------------------------------------------
	// 現在の版に同意済みか
	bool eulaCheck()
	{
		// TODO(issue 9)
		return false;
	}

	// 同意を記録する
	void eulaCheckOK()
	{
		// TODO(issue 9)
	}

	// 規約を開く
	void eulaView()
	{
		// TODO(issue 9)
	}

	// 規約の版
	string eulaVer()
	{
		// TODO(issue 9)
		return "";
	}

	//-------------------------------------------------------------------------
	// メニュー
	//-------------------------------------------------------------------------
	void menu_ctrl(GameLib app)
	{
		// TODO(issue 7)
	}

	void menu_skill_init(GameLib app)
	{
		// TODO(issue 7)
	}

	void menu_help_init(GameLib app)
	{
		// TODO(issue 7)
	}

	void menu_help_ctrl(GameLib app)
	{
		// TODO(issue 7)
	}

	void menu_help_draw(GameLib app)
	{
		// TODO(issue 7)
	}

	void menu_setting_draw(GameLib app)
	{
		// TODO(issue 7)
	}

	void menu_setting_ret(GameLib app)
	{
		// TODO(issue 7)
	}

	void menu_rireki_ctrl(GameLib app)
	{
		// TODO(issue 7)
	}

	void menu_rireki_draw(GameLib app)
	{
		// TODO(issue 7)
	}

	void menu_rireki_ret(GameLib app)
	{
		// TODO(issue 7)
	}
}
