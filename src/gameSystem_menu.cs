/*
 * Holds the menu state and text tables of gameSystem, and runs the field main menu together with
 * its item, skill, help, pad-position and record screens. Screens are pushed with add_menu as a
 * ctrl/draw/ret triple. menu_ctrl plays the open and close animation through menu_act_time, sends
 * input to the top screen while mnuFlg bit 16 is set, and returns to the icon grid once
 * delegate_idx reaches 0. Draw methods register key numbers (14 + row, 20, 21), and ctrl methods
 * read those same numbers back from joyOldOffTrg. The parsers return their extra results through
 * GameLib fields.
 */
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
	/// <summary>
	/// Set this to make menu_ctrl run the top screen's ret as if back had been pressed. A non-zero
	/// menu_ret_cancel_flg blocks both this request and soft key 1.
	/// </summary>
	int menu_ret_req_flg;
	// 決定・戻るの連続入力を防ぐ待ち
	int menu_ok_wait;
	// 戻るキーを有効にする
	int back_enable_flg;
	// メニュー項目の名前パターンと名前枠の種類 (2 つで 1 項目)
	// 0-9 メインメニュー (アイテム 装備 メモ 魔導ラボ 武器工房 ステータス 戦略 システム 農園 ショップ),
	// 10-16 システムメニュー (セーブ ロード スキル オプション 図鑑 ヘルプ タイトルへ): 名前の画像は set_013 の絵の次
	int[] menu_koumoku_name_tbl = {
		600, 0, 601, 0, 602, 0, 603, 1, 604, 1, 605, 1, 606, 0, 607, 0, 608, 0, 609, 0,
		610, 0, 611, 0, 612, 0, 613, 1, 614, 0, 615, 0, 616, 1,
	};

	// ウィンドウの枠 (window_draw のモード)
	public const int SYS_WINDOW_FRAME1 = 32;		// ついたて (0x20): gameSystem_chr_skill.cs の同じ一覧枠 (71,156,818,364) が 32
	public const int SYS_WINDOW_FRAME2W = 1024;		// システムボタン3 (0x400): 名前枠 (col 2) と同じ
	public const int SYS_WINDOW_FRAME4 = 48;		// 小ボタン (0x10 が先に効く) 上部の枠。画像番号としては 48 (農園で読む set 画像)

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
	static string[] ask_str = { "いいえ", "はい" };	// [0] いいえ(左) [1] はい(右)
	/// <summary>
	/// The same pair as ask_str in reverse order, so index 0 is yes here.
	/// </summary>
	static string[] ask_str2 = { "はい", "いいえ" };
	// 戦闘から離脱の選択肢
	static string[] esc_ask_str = { "はい", "いいえ" };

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
	// 規約の同意の質問 (phase 113): 本文、選択肢 [0]:同意しない [1]:同意する
	string[] eula_qes_msg_str = {
		"利用規約・プライバシーポリシーが",
		"更新されました。",
		"内容をご確認のうえ、",
		"同意していただける場合は",
		"「同意する」を選んでください。",
	};
	string[] e_eula_qes_msg_str = {
		"The Terms of Use and Privacy Policy",
		"have been updated.",
		"Please read them and choose",
		"\"Agree\" to continue.",
	};
	string[] eula_qes_str = { "同意しない", "同意する" };
	string[] e_eula_qes_str = { "Disagree", "Agree" };

	//----------------------------------------------------------
	//	オプション
	//----------------------------------------------------------
	// 表示順の項目 -> 項目番号 (21 行: 4 行ずつのページ、ページ 4 は 3 行なので行 7 は出ない)
	// 行 3 難易度 (タイトル・戦闘中は不可), 4 音量を戻す, 5/6 音量バー (項目 0/1 = 音量の番号),
	// 8 操作方法, 9 操作位置設定, 20 振動
	int[] opt_dat_idx = { 2, 3, 4, 5, 6, 0, 1, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20 };
	// 項目ごとの値の数
	int[] opt_idx_cnt = { 101, 101, 3, 4, 2, 4, 1, 101, 4, 1, 3, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2 };
	// 項目名
	string[] opt_idx_str = {
		"ＢＧＭ音量", "効果音音量", "メッセージ速度", "エンカウント", "エフェクト",
		"難易度", "音量を戻す", "ボイス音量", "操作方法", "操作位置設定",
		"ミニマップ", "セーブボタン", "カーソル表示", "戦闘の左右反転", "常にダッシュ",
		"移動の継続", "楽勝戦闘の省略", "シェアボタン", "攻撃の間", "一覧の幅", "振動",
	};
	// 項目ごとの値の名前 (sys_save の値の順)
	string[][] opt_dat_str = {
		new string[] { "" },
		new string[] { "" },
		new string[] { "おそい", "はやい", "瞬間" },
		new string[] { "ふつう", "少ない", "ふつう", "多い" },
		new string[] { "軽い", "ふつう" },
		new string[] { "ＥＡＳＹ", "ＮＯＲＭＡＬ", "ＨＡＲＤ", "ＫＩＬＬ" },
		new string[] { "戻す" },
		new string[] { "" },
		new string[] { "タッチ", "ダイレクト", "パッド", "パッド大" },
		new string[] { "設定する" },
		new string[] { "ＯＦＦ", "ＯＮ", "画面内" },
		new string[] { "ＯＦＦ", "ＯＮ" },
		new string[] { "ＯＦＦ", "ＯＮ" },
		new string[] { "ＯＦＦ", "ＯＮ" },
		new string[] { "ＯＦＦ", "ＯＮ" },
		new string[] { "ＯＦＦ", "ＯＮ" },
		new string[] { "ＯＦＦ", "ＯＮ" },
		new string[] { "ＯＦＦ", "ＯＮ" },
		new string[] { "あり", "なし" },
		new string[] { "ふつう", "広い" },
		new string[] { "ＯＦＦ", "ＯＮ" },
	};
	// 説明 (1 項目 3 行)
	string[] opt_setumei_tbl = {
		"ＢＧＭの音量を変更します。", "バーをタッチするか左右キーで", "調整してください。",
		"効果音の音量を変更します。", "バーをタッチするか左右キーで", "調整してください。",
		"メッセージの表示速度を変更します。", "", "",
		"敵と出会う頻度を変更します。", "", "",
		"エフェクトの表示を変更します。", "「軽い」にすると演出が簡略化されます。", "",
		"難易度を変更します。", "難易度によって敵の強さと", "得られる経験値・ゴールドが変わります。",
		"音量を初期設定に戻します。", "", "",
		"ボイスの音量を変更します。", "", "",
		"フィールドの操作方法を変更します。", "「パッド」では画面に方向パッドを", "表示します。",
		"方向パッドの位置・大きさ・", "透明度を設定します。", "",
		"ミニマップの表示を変更します。", "", "",
		"フィールドのセーブボタンの", "表示を変更します。", "",
		"キー操作のカーソルを表示します。", "", "",
		"戦闘画面の配置を左右反転します。", "", "",
		"フィールドで常にダッシュします。", "", "",
		"キーを離しても移動を続けます。", "", "",
		"弱い敵との戦闘を省略します。", "", "",
		"メニューのシェアボタンの", "表示を変更します。", "",
		"通常攻撃を決めた後の", "間を変更します。", "",
		"一覧の表示幅を変更します。", "", "",
		"振動のＯＮ・ＯＦＦを変更します。", "", "",
	};
	// 変更を数えるオプション {sys_save 番号, sys_save 番号, 規則, ...} 最後は -1
	int[][] opt_chg_chk_tbl = { new int[] { -1, -1, -1, -1 } };

	//----------------------------------------------------------
	//	表・文字列
	//----------------------------------------------------------
	// 仲間の初期名 (0-3), 話し手の名前 (%N の番号: 11 村人, 12 道具屋, 13 長老, 14 武器屋, 15 スライム)
	string[] chr_name_tbl = { "アルト", "リナ", "ガルド", "ミオ", "", "", "", "", "", "", "", "村人", "道具屋", "長老", "武器屋", "スライム" };
	// プロローグ {行の種類, 文字列}
	string[][] prologue2_str;
	// 紹介文
	string[] shokai_msg_str;
	// タイトルの new 表示の画像パターン
	short[] title_new_ptn = ptn_grid(1, 32, 32);
	// アイコン番号 {アイコン, 開始アイテム番号, 終了アイテム番号}
	int[,] item_icon_idx_tbl = { { 300, 0, 100 }, { 300, 100, 180 }, { 300, 180, 365 } };
	// 図鑑の解放条件 {種類 (0 変数, 1 フラグ), 番号, 値} 
	int[] mon_zukan_kaihou_tbl = { 2, 0, 0 };	// 草原 (見出し -2): いつも解放

	// 宝箱の画像切り替え
	int[] itemNumTbxTbl = new int[32];	// 画面内の宝箱のアイテム番号
	int itemNumTbxTblMax;
	/// <summary>
	/// An empty array, so no lookup through it finds a picture change.
	/// </summary>
	private ItemTbxPicChangeTbl[] itemTbxPicChangeTbl = new ItemTbxPicChangeTbl[0];	// 絵の変わる宝箱の中身 (無し)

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
		// Worked example with end_str ")": for "(-3.5)" the '(' is skipped and '-' sets the sign
		// because no digit has been read yet. 3 gives num 3, '.' after a digit starts the decimal
		// part, and 5 gives str_num_dec 5 and str_num_car 10. ')' ends the scan, so the method
		// returns -3, str_end_cod is ')' and str_num_idx points past it.
		int num = 0;
		int keta = 0;
		int sign = 1;
		bool dec_flg = false;
		char c;

		// The result fields are reset first so that a caller never sees values left by an earlier
		// call, even when def is returned.
		app.str_num_dec = 0;
		app.str_num_car = 1;
		app.str_end_cod = '\0';
		for (; idx < str.Length; idx++) {
			c = str[idx];
			// The end test comes before the digit test, so a digit listed in end_str stops the
			// scan instead of being read.
			if (end_str.IndexOf(c) >= 0) {
				app.str_end_cod = c;
				// Moves past the end character so that str_num_idx points at the next field.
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
				// A '-' counts only before the first digit. After digits it is skipped like any
				// other character and the digits that follow keep adding on, so "3-4" gives 34.
				sign = -1;
			} else if (c == '.' && keta > 0) {
				// A second '.' changes nothing, and later digits keep going into the decimal part.
				dec_flg = true;
			}
		}
		// If no end character appears, str_num_idx becomes str.Length and str_end_cod stays '\0'.
		app.str_num_idx = idx;
		if (keta == 0) {
			return def;
		}
		return num * sign;
	}

	//-------------------------------------------------------------------------
	// 選択カーソル
	//-------------------------------------------------------------------------
	// mode 0: 上下, 1: 左右, 2: line 個ずつの格子 (loop 0 で端止まり)
	void sel_ctrl_init(GameLib app, int mode, int pos, int max)
	{
		// Wrapping is always on and the row width equals max, so in mode 2 up or down moves by max
		// and wraps back to the same item.
		sel_ctrl_sub_init(app, mode, pos, max, max, 1);
	}

	void sel_ctrl_sub_init(GameLib app, int mode, int pos, int max, int line, int loop)
	{
		app.selVec = mode;
		app.selNum = pos;
		app.selMax = max;
		app.selXlen = line;
		app.selLoopMode = loop;
	}

	// 方向キー (joyCnt: 1 上, 8 下, 64 右, 128 左) でカーソルを動かし, 位置を返す
	int sel_ctrl(GameLib app)
	{
		// The four tests run in order and each one overwrites add. So down beats up and right
		// beats left when both are held, and in mode 2 a left or right press beats up or down.
		// Example in mode 2 with selXlen 5, selMax 10 and selNum 7: down gives 12, which wraps to
		// 2 when looping is on and stays at 7 when it is off.
		int add = 0;
		if (app.selVec != 1 && (app.joyCnt & 1) != 0) add = (app.selVec == 2) ? -app.selXlen : -1;
		if (app.selVec != 1 && (app.joyCnt & 8) != 0) add = (app.selVec == 2) ? app.selXlen : 1;
		if (app.selVec != 0 && (app.joyCnt & 128) != 0) add = -1;
		if (app.selVec != 0 && (app.joyCnt & 64) != 0) add = 1;
		// When selMax is 0 or less, selNum is left unchanged, so the cursor of an empty list never
		// moves.
		if (add != 0 && app.selMax > 0) {
			int pos = app.selNum + add;
			// In mode 2 this keeps the column: with 10 items in rows of 5, up from 2 gives -3,
			// which wraps to 7.
			if (pos < 0) pos = (app.selLoopMode != 0) ? pos + app.selMax : app.selNum;
			if (pos >= app.selMax) pos = (app.selLoopMode != 0) ? pos - app.selMax : app.selNum;
			app.selNum = pos;
		}
		return app.selNum;
	}

	//-------------------------------------------------------------------------
	// メッセージの文字描画
	//-------------------------------------------------------------------------
	// %C の色番号 -> 色 (0 は呼び出し元の色のまま。1..11 は col_tbl と同じ並び、%C7 の item_col_idx は 14 まで)
	int[] code_str_col_tbl = {
		0, 0xffffff, 0xff2828, 0x28ff28, 0x2828ff, 0xffff28, 0x28ffff, 0xff28ff,
		0xdfdfdf, 0xc09020, 0x805030, 0xff8800, 0x80ff80, 0x80c0ff, 0xffff80, 0xff80ff,
	};

	// col: %C の色番号 (get_put_flg の col_num), center: 0 以外で x を中心に, type: %B の番号 (get_put_flg の bold_num)
	//   type 1 太字, 2 縁取り, 3 影 (drawString_sub の 2, 4, 8)
	void code_string_draw(GameLib app, string str, int x, int y, int col, int center, int type)
	{
		// The current colour and alpha are saved so the caller's colour can be restored after the
		// string is drawn.
		int old_col = shared_data.now_col;
		int old_alpha = shared_data.now_alpha;
		int flg = 0;

		// Flag bits for drawString_sub: bit 0 centres the text on x, and type 1, 2 or 3 sets bit
		// 1, 2 or 3 (values 2, 4 and 8). Any other type adds nothing.
		if (center != 0) {
			flg |= 1;
		}
		if (type >= 1 && type <= 3) {
			flg |= 1 << type;
		}
		// Colour 0 and numbers outside the table keep the caller's colour; col 2, for example,
		// selects 0xff2828.
		if (col > 0 && col < code_str_col_tbl.Length) {
			__setColor(app, code_str_col_tbl[col], old_alpha);
		}
		drawString_sub(app, str, x, y, flg);
		// The colour is restored only when drawing changed it.
		if (shared_data.now_col != old_col) {
			__setColor(app, old_col, old_alpha);
		}
	}

	// 数値を文字列に (%W): 全角の数字
	string NumKeta(GameLib app, int num, int speed_flg)
	{
		// The full-width digits come from get_str_large_num with mode 1, the same helper the menus
		// use for numbers on screen.
		return get_str_large_num(app, num, 1);
	}

	// 文字列変数 (%w): 中の %C などのコードは取り除く (色は %C7 の item_col_idx で付く)
	string StrKeta(GameLib app, string str, int speed_flg)
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		int i;
		// A null string gives an empty string instead of throwing.
		if (str == null) {
			return string.Empty;
		}
		for (i = 0; i < str.Length; i++) {
			if (str[i] != '%') {
				sb.Append(str[i]);
				continue;
			}
			// %英字 と続く 1 桁の数字をとばす。% だけならそれだけ
			if (i + 1 < str.Length && char.IsLetter(str[i + 1])) {
				// Example: "%C7abc" gives "abc", and "%X12" gives "2" because only one digit is
				// skipped. A '%' that is not followed by a letter is dropped by itself, so "100%"
				// gives "100".
				i++;
				if (i + 1 < str.Length && str[i + 1] >= '0' && str[i + 1] <= '9') {
					i++;
				}
			}
		}
		return sb.ToString();
	}

	//-------------------------------------------------------------------------
	// メッセージ・イベント
	//-------------------------------------------------------------------------
	// キャラ配置テーブル (scr_action_chk の makFlg 1 が makFlgIdx[キャラ番号] に行位置を入れたもの) から
	// キャラを出し入れする。行 (tbl_make_base[0] = 17 バイト): 0xff, x, y (60 ドットの升), 画像, 向き,
	// char_type, move_type, hp, 幅, 高さ, x 補正, y 補正, think, dam, alpha, eve, ang; 続いて条件; 0xfe で終わり。
	// 条件の合わない行 (0) のキャラは消え, 合う行でまだいないキャラは gchr_Chara で作る。行 0 が主人公。
	void char_make_ctrl(GameLib app)
	{
		// Slot i reads the row offset makFlgIdx[i]. An offset of 0 means the row's condition
		// failed, so any character still shown in that slot is removed, except in the player's
		// slot plyIdx. For a valid offset, bytes idx+1 to idx+16 are the sixteen fields after the
		// 0xff marker and are passed to gchr_Chara in row order. A slot that already holds a
		// character is skipped, so its state is not rebuilt.
		int i, idx;
		for (i = 0; i < app.makFlgCnt; i++) {
			idx = app.makFlgIdx[i];
			if (idx == 0) {
				if (app.gchr_flg[i] != 0 && i != app.plyIdx) {
					app.gchr_flg[i] = 0;
					app.map_rewrite_flg = 1;
				}
				continue;
			}
			if (app.gchr_flg[i] != 0) {
				continue;
			}
			gchr_Chara(app, i, (short)get_byte_code(app, idx + 1), (short)get_byte_code(app, idx + 2),
				(sbyte)get_byte_code(app, idx + 3), (sbyte)get_byte_code(app, idx + 4),
				(sbyte)get_byte_code(app, idx + 5), (sbyte)get_byte_code(app, idx + 6),
				(short)get_byte_code(app, idx + 7), (short)get_byte_code(app, idx + 8),
				(short)get_byte_code(app, idx + 9), (short)get_byte_code(app, idx + 10),
				(short)get_byte_code(app, idx + 11), (sbyte)get_byte_code(app, idx + 12),
				(sbyte)get_byte_code(app, idx + 13), (sbyte)get_byte_code(app, idx + 14),
				(short)get_byte_code(app, idx + 15), (sbyte)get_byte_code(app, idx + 16));
		}
		// eveChrCnt only grows here, so it never drops below the number of slots built from the
		// table.
		if (app.eveChrCnt < app.makFlgCnt) {
			app.eveChrCnt = app.makFlgCnt;
		}
		// This is set on every pass, so the map is redrawn even when no character changed.
		app.map_rewrite_flg = 1;
	}

	// %j・%c のコマンド名 (app.msg_cmd_str) と数値 (app.msg_num, app.msg_num_cnt) を読む
	// 形: 名前 (英数字と _) の後に数値を並べる。数値の間は end_str 以外の何でもよい (例 "FEQ 10 1", "FRND=5.0.3")。
	// end_str の文字で終わり, str_end_cod にその文字, str_num_idx にその次を入れる。文字列の終わりは ')' 扱い。
	void msg_cmd_get(GameLib app, string str, int idx, string end_str)
	{
		// Example with end_str ")": for "FEQ 10 1)" the name is FEQ, and the space after it stores
		// nothing. 10 is stored at the next space and 1 at ')', where the scan ends, giving
		// msg_num {10, 1}, msg_num_cnt 2 and str_end_cod ')'. "FRND=5.0.3" gives FRND with 5, 0
		// and 3.
		int st, num, sign, keta;
		char c;
		// All of msg_num is zeroed, so slots past msg_num_cnt read as 0.
		for (num = 0; num < app.msg_num.Length; num++) {
			app.msg_num[num] = 0;
		}
		app.msg_num_cnt = 0;
		// This default is kept when the string ends before any end character.
		app.str_end_cod = ')';
		while (idx < str.Length && str[idx] == ' ') {
			idx++;
		}
		st = idx;
		// A name character that appears in end_str ends the name.
		while (idx < str.Length && (char.IsLetterOrDigit(str[idx]) || str[idx] == '_') && end_str.IndexOf(str[idx]) < 0) {
			idx++;
		}
		app.msg_cmd_str = str.Substring(st, idx - st);
		sign = 1;
		keta = 0;
		num = 0;
		for (; idx < str.Length; idx++) {
			c = str[idx];
			if (c >= '0' && c <= '9') {
				num = num * 10 + (c - '0');
				keta++;
				continue;
			}
			// A pending number is stored before the end test, so the number just before the end
			// character is kept. Numbers beyond msg_num.Length are read but dropped.
			if (keta > 0 && app.msg_num_cnt < app.msg_num.Length) {
				app.msg_num[app.msg_num_cnt++] = num * sign;
			}
			num = keta = 0;
			sign = 1;
			if (end_str.IndexOf(c) >= 0) {
				app.str_end_cod = c;
				idx++;
				break;
			}
			// A '-' applies only to the next number, because sign is reset after each stored
			// value; "X -4" gives -4.
			if (c == '-') {
				sign = -1;
			}
		}
		// Stores the last number when the string runs out while a number is still being read.
		if (idx >= str.Length && keta > 0 && app.msg_num_cnt < app.msg_num.Length) {
			app.msg_num[app.msg_num_cnt++] = num * sign;
		}
		app.str_num_idx = idx;
	}

	// メッセージウインドウの表示処理 (ゲーム中用): 表示中なら 0 以外
	int msg_game_ctrl(GameLib app)
	{
		msg_game_exec(app);		// メッセージ中のゲーム (\G)
		// メッセージ表示中・待ち中, またはメッセージウインドウ (cptDrw bit 3) が出ている
		if (app.scr_msg_idx != -1 || app.scr_msg_wait != 0 || (app.cptDrw & 8) != 0) {
			return 1;
		}
		return 0;
	}

	// Shift-JIS の変換表
	// データの文字列 (Shift_JIS) の文字コード -> 文字 (uni) を作る
	void sjis_tbl_set()
	{
		// The code-page provider is registered before GetEncoding(932), because some .NET runtimes
		// offer code page 932 only through it.
		System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
		System.Text.Encoding sjis = System.Text.Encoding.GetEncoding(932);
		char[] c = new char[2];
		// uni is cleared first, so every call rebuilds the table from scratch.
		uni.Clear();
		for (int cd1 = 0; cd1 < 0x100; cd1++) {
			// Lead bytes 0x80-0x9F and 0xE0-0xFF are read as two-byte pairs with trail bytes
			// 0x40-0xFC and stored under (lead << 8) + trail; for example, the bytes 0x82 0xA0 go
			// under 0x82A0. Every other byte, including ASCII and 0xA0-0xDF, is looked up alone
			// and stored under its own value.
			if (cd1 >= 0x80 && (cd1 < 0xa0 || cd1 >= 0xe0)) {
				for (int cd2 = 0x40; cd2 <= 0xfc; cd2++) {
					// A pair is kept only when it decodes to exactly one character that is neither
					// U+FFFD nor '?', so undefined pairs leave no entry.
					if (sjis.GetChars(new byte[] { (byte)cd1, (byte)cd2 }, 0, 2, c, 0) == 1 && c[0] != '\uFFFD' && c[0] != '?') {
						uni[(cd1 << 8) + cd2] = c[0];
					}
				}
			} else if (sjis.GetChars(new byte[] { (byte)cd1 }, 0, 1, c, 0) == 1) {
				uni[cd1] = c[0];
			}
		}
	}

	//-------------------------------------------------------------------------
	// 利用規約
	//-------------------------------------------------------------------------
	// 規約の現在の版と同意した版 (sys_save[243])、規約のページ
	public const int EULA_VER = 1;
	public const int SYS_SAVE_EULA_VER = 243;
	const string EULA_URL = "http://www.publisher.example/eula/eula.html";

	// 規約の同意を聞く必要があるか (同意した版が現在の版より古い)
	bool eulaCheck()
	{
		// Stays true until a version of at least EULA_VER is stored, so raising EULA_VER asks
		// every player again. eulaCheckOK stores the value cast to sbyte, so EULA_VER must stay
		// between -128 and 127 for this test to see the stored version.
		return gameLibWork.sys_save[SYS_SAVE_EULA_VER] < EULA_VER;
	}

	// 同意を記録する (セーブは呼び出し元)
	void eulaCheckOK()
	{
		gameLibWork.sys_save[SYS_SAVE_EULA_VER] = (sbyte)EULA_VER;
	}

	// 規約を開く
	void eulaView()
	{
		Application.OpenURL(EULA_URL);
	}

	// 規約の版
	string eulaVer()
	{
		return EULA_VER.ToString();
	}

	//-------------------------------------------------------------------------
	// メニュー
	//-------------------------------------------------------------------------
	// フィールドのメインメニュー (mnuFlg 32: アイコン 10 個, 16: 積まれた画面が動作中)
	// gctrl_player_main がソフトキー 1 で mnuFlg 32, menu_act_time -13 にして開く。
	// menu_act_time: -13～-1 出てくる, 0 操作, 13～1 しまう (0 で閉じる)
	void menu_ctrl(GameLib app)
	{
		// Each frame runs the open or close animation first, then waits while a dialog is up, then
		// runs the top pushed screen while mnuFlg bit 16 is set, and only otherwise the icon grid.
		// Example: opening sets menu_act_time to -13, so thirteen frames bring it up to 0, when
		// the back label appears. Closing sets it to 13, and menu_close runs on the frame it
		// reaches 0.
		int k;
		int flg = 0;
		long trg;

		// メニューの描画 (cock_wrt の 32 / 16)
		app.cptDrw |= app.mnuFlg;
		if (app.menu_act_time < 0) {
			app.menu_act_time++;
			app.map_rewrite_flg = 1;
			if (app.menu_act_time == 0) {
				app.sftKeyChg = 3;	// 出きったら ソフトキー 1 が「戻る」: 戻るで閉じる (積んだ画面から戻った時と同じ)
			}
			return;
		}
		if (app.menu_act_time > 0) {
			app.menu_act_time--;
			app.map_rewrite_flg = 1;
			if (app.menu_act_time == 0) {
				menu_close(app);
			}
			return;
		}
		// A dialog takes the input, so the menu waits until dialogFlg clears.
		if (app.dialogFlg != 0) {
			return;
		}

		// 積まれた画面 (一番上) の操作, 戻るでその画面の ret
		if ((app.mnuFlg & 16) != 0) {
			if (delegate_idx > 0) {
				if ((app.mnuFlg & 0x2000) != 0) { menu_item_use_ctrl(app); return; }	// 技能の使用 (gameSystem_menu_item.cs)
				// The top screen's ret (menu_exec mode 2) runs on soft key 1 or on a
				// menu_ret_req_flg request, unless menu_ret_cancel_flg is set. The back sound then
				// plays unless that ret set menu_ret_snd_cancel_flg, which is cleared before and
				// after the call so it covers only that one call.
				if (((app.joyTrg & _KEY_DIR_SOFT1) != 0 || menu_ret_req_flg != 0) && menu_ret_cancel_flg == 0) {
					menu_ret_req_flg = 0;
					menu_ret_snd_cancel_flg = 0;
					menu_exec(app, 2);
					if (menu_ret_snd_cancel_flg == 0) {
						snd_req_sub(app, 24, 1);
					}
					menu_ret_snd_cancel_flg = 0;
				} else {
					menu_exec(app, 0);
				}
			}
			// Once the last pushed screen has been popped (delegate_idx 0), the icon grid takes
			// over again. Because this test comes after the ret call, the switch happens in the
			// same frame.
			if (delegate_idx == 0 && (app.mnuFlg & 32) != 0) {
				app.mnuFlg = (short)(app.mnuFlg & ~16);
				app.map_rewrite_flg = 1;
				app.sftKeyChg = 3;
				app.sub_cock_draw_cancel_flg = 0;
				// 近道 (セーブボタン・広告削除) で開いたときはメニューごと閉じる
				if (app.scut_save_flg != 0 || app.scut_kakin_flg != 0) {
					app.scut_save_flg = 0;
					app.scut_kakin_flg = 0;
					menu_close(app);
				}
			}
			return;
		}
		if ((app.mnuFlg & 32) == 0) {
			return;
		}

		// アイコン 10 個 (キー 14～23), トロフィー 36, リワード 37, シェア 39
		trg = app.joyOldOffTrg;
		// 1225 is bits 0, 3, 6, 7 and 10, that is the four direction bits plus bit 10, so an icon
		// release counts only while none of them is held. 0x3ff << 14 covers keys 14 to 23, the
		// ten icons. After a release the cursor is reset to a 10-item grid of 5 per row with
		// wrapping.
		if ((app.joyCnt & 1225) == 0 && (trg & (0x3ffL << 14)) != 0) {
			app.selMnu = (sbyte)get_sc_key_idx(trg & (0x3ffL << 14));
			sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
			flg = 1;
		} else if ((app.joyTrg & _KEY_DIR_SELECT) != 0) {
			flg = 1;
		} else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
			snd_req_sub(app, 24, 1);
			app.menu_act_time = 13;
			app.sftKeyChg = 0;
			return;
		} else if ((trg & (1L << 36)) != 0) {
			snd_req_sub(app, 24, 1);
			app.mnuFlg = (short)(app.mnuFlg | 16);
			app.sftKeyChg = 3;
			menu_rireki_init(app);
			return;
		} else if ((trg & (1L << 37)) != 0) {
			snd_req_sub(app, 24, 1);
			reward_req_stat = 1;
			return;
		} else if ((trg & (1L << 39)) != 0) {
			snd_req_sub(app, 24, 1);
			twitter_req(app, 0);
			return;
		} else {
			// When there is no confirm or shortcut this frame, the direction keys move the grid
			// cursor, and the move sound plays only if the position changed.
			k = sel_ctrl(app);
			if (k != app.selMnu) {
				snd_req_sub(app, 23, 1);
				app.selMnu = (sbyte)k;
			}
		}
		if (flg == 0) {
			return;
		}

		k = app.selMnu;
		// 鍵のかかったアイコン (gameSystem_menu_main_yuka.cs と同じ条件)
		if ((shared_data.crack_flg != 0 && k == 9) || main_menu_lock_chk(app, k) == 0) {
			// A locked icon only plays the cursor sound, and the menu stays on the grid. Icon 9 is
			// also locked whenever crack_flg is set.
			snd_req_sub(app, 23, 1);
			return;
		}
		snd_req_sub(app, 24, 1);
		// Bit 16 is set before the init call, because menu_ctrl sends input to pushed screens only
		// while this bit is on.
		app.mnuFlg = (short)(app.mnuFlg | 16);
		app.not_flip_cnt = 1;
		switch (k) {
		case 0:	menu_item_init(app);		break;	// アイテム
		case 1:	menu_soubi_init(app);		break;	// 装備
		case 2:	menu_memo_init(app);		break;	// メモ・クエスト
		case 3:	menu_madou_labo_init(app);	break;	// 魔導ラボ
		case 4:	menu_custom_init(app);		break;	// 武器工房
		case 5:	menu_stat_init(app);		break;	// ステータス
		case 6:	menu_senryaku_init(app);	break;	// 戦略
		case 7:	menu_sys_init(app);			break;	// システム
		case 8:	menu_farm_init(app);		break;	// 農園
		case 9:	menu_kakin_init(app);		break;	// ショップ
		}
		// Done again here so the newly set bit 16 also reaches cptDrw in this frame.
		app.cptDrw |= app.mnuFlg;
	}

	// メインメニューを閉じてフィールドに戻る
	void menu_close(GameLib app)
	{
		// Clears the whole screen stack before resetting the flags. It then restores the field
		// soft key label (sftKeyChg 2) and forces a map redraw and a character check.
		kill_menu_all();
		app.mnuFlg = 0;
		app.menu_act_time = 0;
		app.scr_hensu[258] = 0;
		app.sub_cock_draw_cancel_flg = 0;
		app.show_chr_sel = 0;
		app.selGrp = 0;
		app.selSys = 0;
		app.sftKeyChg = 2;
		app.sftKeyChg2 = 0;
		shared_data.key_spr_not_draw = 0;
		app.map_rewrite_flg = 1;
		app.chrMakChk = true;
	}

	// アイテム (カテゴリー 5 つ: キー 14～18, 0 道具 1 武器 2～4 その他)
	void menu_item_init(GameLib app)
	{
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.selGrp = 0;
		app.selSys = 0;
		app.selAsk = 0;
		app.genCnt = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.item_dust_flg = 0;
		app.item_chg_flg = 0;
		app.item_use_mode = 0;
		app.use_item_num = -1;
		app.use_item_chr = -1;
		// The list is built for category 0 before the cursor is set, and selSys 1 moves focus to
		// the list only when the list has items.
		item_list_make(app, item_grp_tbl[app.selGrp]);
		if (app.have_item_list_max > 0) {
			app.selSys = 1;
		}
		// Left and right cycle through the five categories with wrapping.
		sel_ctrl_init(app, 1, app.selGrp, 5);
		menu_flick_init(app);
		page_window_touch_init(app);
		// Pushes the ctrl, draw and ret triple. From now on menu_ctrl sends input to
		// menu_item_ctrl until the ret pops the screen.
		add_menu(menu_item_ctrl, menu_item_draw, menu_item_ret);
	}

	// スキル (システムメニュー 2: 合体リスト)
	void menu_skill_init(GameLib app)
	{
		int scr_para;

		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.show_chr_sel = 1;
		app.show_chr = 0;
		app.selGrp = 0;
		app.selSys = 0;
		app.selPos = 0;
		app.selUse = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		// The party member's value comes from scr_hensu[1211 + show_chr]; show_chr was just set to
		// 0, so the first member's entry is used.
		scr_para = app.scr_hensu[1211 + app.show_chr];
		use_zoku_set(app, scr_para, 0);
		// When use_zoku_tbl has at least one entry, the list is built for the bit of its first
		// entry. Otherwise a mask of 0 is passed, with 14 as the last argument.
		if (app.use_zoku_max > 0) {
			use_skill_list_set(app, 1 << app.use_zoku_tbl[0], scr_para, 0);
		} else {
			use_skill_list_set(app, 0, scr_para, 14);
		}
		// Left and right cycle over use_zoku_max entries. With 0 entries, sel_ctrl leaves the
		// cursor where it is.
		sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
		if (app.have_item_list_max > 0) {
			app.selSys = 1;
		}
		menu_flick_init(app);
		page_window_touch_init(app);
		app.sub_cock_draw_cancel_flg = 1;
		add_menu(menu_skill_ctrl, menu_skill_draw, menu_skill_ret);
	}

	//-------------------------------------------------------------------------
	// ヘルプ
	//-------------------------------------------------------------------------
	// 項目名
	string[] help_title_tbl = {
		"ゲームの始め方", "フィールドの操作", "会話と調べる", "戦闘", "メインメニュー",
		"セーブとロード", "オプション", "ショップ",
	};
	// 項目ごとのページ (1 ページ最大 8 行)
	string[][][] help_page_tbl = {
		new string[][] {
			new string[] { "タイトル画面の「ＮＥＷ　ＧＡＭＥ」で", "難易度を選ぶと新しく冒険が始まります。", "", "「ＣＯＮＴＩＮＵＥ」はフィールドで", "自動セーブされたところから再開します。", "「ＬＯＡＤ　ＧＡＭＥ」はセーブした", "データを選んで再開します。" },
		},
		new string[][] {
			new string[] { "画面をタッチした場所へ移動します。", "方向キーでも移動できます。", "", "オプションの「操作方法」を「パッド」に", "すると画面に方向パッドが出ます。", "パッドの位置と大きさは", "「操作位置設定」で変えられます。" },
			new string[] { "マップの端や出入口に進むと", "次のマップへ移動します。", "", "ミニマップは現在地の周りを表示します。", "オプションで表示を切り替えられます。" },
		},
		new string[][] {
			new string[] { "人の前で決定キーを押すか、", "人をタッチすると話しかけます。", "", "メッセージは画面をタッチすると", "次に進みます。", "宝箱も同じように調べると開きます。" },
		},
		new string[][] {
			new string[] { "フィールドを歩いていると", "敵が現れることがあります。", "", "「たたかう」「スキル」「アイテム」", "「ぼうぎょ」「にげる」から", "行動を選んでください。" },
			new string[] { "敵を全て倒すと経験値とゴールドを", "手に入れます。", "", "味方が全員倒れると全滅です。", "全滅したときは復活、再挑戦、", "タイトルに戻るのどれかを選びます。" },
		},
		new string[][] {
			new string[] { "フィールドでメニューボタンを押すと", "メインメニューが開きます。", "", "アイテム、装備、ステータス、", "システムなどのアイコンから", "それぞれの画面に進みます。", "戻るボタンで前の画面に戻ります。" },
		},
		new string[][] {
			new string[] { "メインメニューの「システム」から", "「セーブ」を選ぶとセーブできます。", "セーブ先は５つあります。", "", "ロードはタイトル画面か", "「システム」の「ロード」から行えます。" },
		},
		new string[][] {
			new string[] { "音量、メッセージ速度、操作方法などを", "変更できます。", "", "変更した設定は自動で保存され、", "次に起動したときも有効です。" },
		},
		new string[][] {
			new string[] { "店の人に話しかけると", "ショップが開きます。", "", "「買う」ではゴールドでアイテムを", "購入します。「売る」では持っている", "アイテムをゴールドに換えます。" },
		},
	};

	// 初期化: タイトルからは gamPha 18, ゲーム中はメニューに積む
	void menu_help_init(GameLib app)
	{
		app.help_idx = 0;
		app.help_sub_idx = 0;
		app.help_idx_sta = 0;
		app.selSubMnu = 0;
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.selGrp = 1;
		// Kept so that the title path in menu_help_ctrl can restore the BGM with bgm_req when help
		// closes.
		app.bk_bgm = (int)shared_data.bgm_no;
		// When entered from the title nothing is pushed, so menu_ctrl never calls the ret
		// function, and menu_help_ctrl handles back by itself.
		if (app.title_jump == 0) {
			add_menu(menu_help_ctrl, menu_help_draw, menu_help_ret);
			app.sub_cock_draw_cancel_flg = 1;
		} else {
			app.gamPha = 18;
		}
		push_btn_mode_init(app);
	}

	// 操作: 項目一覧 (selSubMnu 0) とページ表示 (selSubMnu 1)
	// 一覧の行はキー 14～ (1 ページ 6 行), ページ送りはキー 20 (前) / 21 (次)
	void menu_help_ctrl(GameLib app)
	{
		// Input is read only when no animation is running (menu_act_time 0), no title exit is
		// pending, and selGrp is non-zero or help came from the title. In the list, help_idx_sta
		// is the first visible item and is always a multiple of 6; with the 8 titles it is 0 or 6.
		int i;
		int max = help_title_tbl.Length;
		int page_max;

		if (app.menu_act_time == 0 && app.title_menu_end_flg == 0 && (app.selGrp != 0 || app.title_jump != 0)) {
			if (app.selSubMnu == 0) {
				// 0x3f << 14 covers keys 14 to 19, the six visible rows. A row past the last title
				// is ignored, such as the fourth row on the second page (6 + 3 = 9).
				if ((app.joyOldOffTrg & (0x3fL << 14)) != 0) {
					i = app.help_idx_sta + get_sc_key_idx(app.joyOldOffTrg & (0x3fL << 14));
					if (i < max) {
						snd_req_sub(app, 24, 1);
						app.help_idx = (sbyte)i;
						app.help_sub_idx = 0;
						app.selSubMnu = 1;
					}
				} else if ((app.joyOldOffTrg & (1L << 20)) != 0 && app.help_idx_sta > 0) {
					snd_req_sub(app, 23, 1);
					app.help_idx_sta -= 6;
					app.help_idx = (sbyte)app.help_idx_sta;
				} else if ((app.joyOldOffTrg & (1L << 21)) != 0 && app.help_idx_sta + 6 < max) {
					snd_req_sub(app, 23, 1);
					app.help_idx_sta += 6;
					app.help_idx = (sbyte)app.help_idx_sta;
				} else if ((app.joyTrg & _KEY_DIR_SELECT) != 0) {
					snd_req_sub(app, 24, 1);
					app.help_sub_idx = 0;
					app.selSubMnu = 1;
				} else if ((app.joyCnt & 9) != 0) {
					// 9 is up (1) plus down (8). Moving wraps through all the titles, and the
					// visible page follows the cursor: up from 0 goes to 7, and help_idx_sta
					// becomes 7 / 6 * 6 = 6.
					snd_req_sub(app, 23, 1);
					i = app.help_idx + (((app.joyCnt & 8) != 0) ? 1 : -1);
					if (i < 0) {
						i = max - 1;
					} else if (i >= max) {
						i = 0;
					}
					app.help_idx = (sbyte)i;
					app.help_idx_sta = (short)(i / 6 * 6);
				}
			} else {
				// On a page, key 20 or left steps back, and key 21, right or confirm steps
				// forward. Both stop at the ends instead of wrapping.
				page_max = help_page_tbl[app.help_idx].Length;
				if ((app.joyOldOffTrg & (1L << 20)) != 0 || (app.joyCnt & 128) != 0) {
					if (app.help_sub_idx > 0) {
						snd_req_sub(app, 23, 1);
						app.help_sub_idx--;
					}
				} else if ((app.joyOldOffTrg & (1L << 21)) != 0 || (app.joyCnt & 64) != 0 || (app.joyTrg & _KEY_DIR_SELECT) != 0) {
					if (app.help_sub_idx < page_max - 1) {
						snd_req_sub(app, 23, 1);
						app.help_sub_idx++;
					}
				}
			}
		}

		// タイトルから: 戻るで一覧へ, 一覧で戻るとタイトルへ (2 フレームかけて閉じる)
		if (app.title_jump != 0 && app.menu_act_time == 0) {
			// Runs on the frame after back set title_menu_end_flg in the list. It restores
			// bk_gamPha, the saved BGM and a 7-item wrapping title cursor, with soft labels 3 and
			// 7.
			if (app.title_menu_end_flg != 0) {
				app.gamPha = app.bk_gamPha;
				bgm_req(app, app.bk_bgm);
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 7;
				sel_ctrl_sub_init(app, 1, app.selSys, 7, 1, 1);
				app.map_rewrite_flg = 1;
				app.title_jump = 0;
				app.title_menu_end_flg = 0;
			} else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
				snd_req_sub(app, 24, 1);
				if (app.selSubMnu != 0) {
					app.selSubMnu = 0;
				} else {
					app.title_menu_end_flg = 1;
					app.sftKeyChg = 0;
					menu_bk_efe_stop(app);
					app.menu_bk_efe_wait = 2;
				}
			}
		}
	}

	// 描画
	void menu_help_draw(GameLib app)
	{
		// Row i of the visible list is drawn with key 14 + i, and the page buttons with keys 20
		// and 21, the same numbers menu_help_ctrl reads. A page button is drawn only when there is
		// a page to go to.
		int i, idx, k, t;
		string[] page;
		int page_max;

		window_draw(app, 6, 8, 948, 104, 8192, 0, 100);
		window_draw(app, 72, 117, 816, 436, 32, 0, 100);
		__setColor(app, 0xffffff);
		setShadowColor(app, 0);
		if (app.selSubMnu == 0) {
			drawString_sub(app, "ヘルプ", 480, 16, 9);
			drawString_sub(app, "見たい項目を選んでください。", 480, 16 + 30, 9);
			for (i = 0; i < 6; i++) {
				idx = app.help_idx_sta + i;
				if (idx >= help_title_tbl.Length) {
					break;
				}
				k = 1;
				t = 128;
				setHutiColor(app, 0);
				__setColor(app, 0x493324);
				// The selected row is drawn in yellow and adds 4 to the text flags and 16384 to
				// the frame flags, the same highlight the other lists in this file use.
				if (idx == app.help_idx) {
					__setColor(app, 0xffff00);
					k |= 4;
					t |= 16384;
				}
				draw_win_cur_area(app, 160, 135 + i * 68, 640, 58, t, 1, 100, 14 + i);
				drawString_sub_key(app, help_title_tbl[idx], 480, 150 + i * 68, k, 14 + i);
			}
			page = null;
			// Rounds up: 8 titles give (8 + 5) / 6 = 2 list pages.
			page_max = (help_title_tbl.Length + 5) / 6;
			setHutiColor(app, 0);
			if (app.help_idx_sta > 0) {
				__setColor(app, 0x493324);
				draw_win_cur_area(app, 110, 560, 200, 56, 128, 1, 100, 20);
				drawString_sub_key(app, "前へ", 210, 574, 1, 20);
			}
			if (app.help_idx_sta / 6 < page_max - 1) {
				__setColor(app, 0x493324);
				draw_win_cur_area(app, 650, 560, 200, 56, 128, 1, 100, 21);
				drawString_sub_key(app, "次へ", 750, 574, 1, 21);
			}
		} else {
			page = help_page_tbl[app.help_idx][app.help_sub_idx];
			page_max = help_page_tbl[app.help_idx].Length;
			drawString_sub(app, help_title_tbl[app.help_idx], 480, 16, 9);
			// The counter shows the current page and the total in full-width digits, for example
			// 1／2.
			drawString_sub(app, string.Format("{0}／{1}", get_str_large_num(app, app.help_sub_idx + 1, 1), get_str_large_num(app, page_max, 1)), 480, 16 + 30, 9);
			__setColor(app, 0x493324);
			for (i = 0; i < page.Length; i++) {
				// Lines step down 48 pixels from y 140, so an 8-line page ends at y 476, above the
				// buttons at 560.
				drawString_sub(app, page[i], 110, 140 + i * 48, 0);
			}
			setHutiColor(app, 0);
			if (app.help_sub_idx > 0) {
				__setColor(app, 0x493324);
				draw_win_cur_area(app, 110, 560, 200, 56, 128, 1, 100, 20);
				drawString_sub_key(app, "前へ", 210, 574, 1, 20);
			}
			if (app.help_sub_idx < page_max - 1) {
				__setColor(app, 0x493324);
				draw_win_cur_area(app, 650, 560, 200, 56, 128, 1, 100, 21);
				drawString_sub_key(app, "次へ", 750, 574, 1, 21);
			}
		}
	}

	// 戻る (メニューから): ページ表示なら一覧へ, 一覧ならヘルプを閉じる
	void menu_help_ret(GameLib app)
	{
		// In page view, back only returns to the list and the screen stays pushed. From the list
		// it restores the system menu's icon selection (7) and its 7-item grid of 4 per row, then
		// pops itself with kill_menu.
		if (app.selSubMnu != 0) {
			app.selSubMnu = 0;
			return;
		}
		app.selMnu = 7;
		sel_ctrl_sub_init(app, 2, app.selSys, 7, 4, 1);
		app.sub_cock_draw_cancel_flg = 0;
		app.selGrp = 0;
		kill_menu();
	}

	//-------------------------------------------------------------------------
	// 操作位置設定: パッド (システム画像 2) を selEqu, genCnt (44, 340 からのずれ) に描き,
	// 右の 4 項目 (キー 14～17: 決定, 元に戻す, 大きさ sys_save[44], 透明度 sys_save[141])
	//-------------------------------------------------------------------------
	void menu_setting_draw(GameLib app)
	{
		int i, k, t, w, h, sc;
		string[] str = {
			"決定",
			"元に戻す",
			"大きさ　" + get_str_large_num(app, app.sys_save[44], 1) + "％",
			"透明度　" + get_str_large_num(app, app.sys_save[141], 1) + "％",
		};

		window_draw(app, 6, 8, 948, 104, 8192, 0, 100);
		__setColor(app, 0xffffff);
		setShadowColor(app, 0);
		drawString_sub(app, "方向パッドをドラッグして", 480, 16, 9);
		drawString_sub(app, "好きな位置に動かしてください。", 480, 16 + 30, 9);

		// パッドを動かせる範囲 (左半分)
		fillRectRGB(30, 170, 470 - 30, 610 - 170, 0x3fffffff, 0, 1);
		// Registers a 480 by 480 area starting at (0, 160) as the KEY_DIR_ANA_ALL2 key, type 1,
		// which is used to drag the pad.
		sys_key_req(KEY_DIR_ANA_ALL2, 0, 160, 480, 480, 1, 2);

		sc = 100;
		w = get_sys_image_size(2, 0);
		h = get_sys_image_size(2, 1);
		// The pad is drawn at 120 percent when sys_save[28] is 3 or sys_save[42] is 1, and at 100
		// percent otherwise.
		if (app.sys_save[28] == 3 || app.sys_save[42] == 1) {
			sc = 120;
		}
		SprReqSub(shared_data.sys_tex_font[2], 44 + app.selEqu, 340 + app.genCnt, -1, -1, -1, -1, 0, 0, sc, sc, 0, -1, 0, app.sys_save[44], 100);
		// The cursor frame is 4 pixels larger than the scaled pad on every side: a 100-pixel-wide
		// image at 120 percent gives a 128-pixel frame.
		if (app.selItm != 0) {
			// キーで移動中
			draw_win_cur_area(app, 44 + app.selEqu - 4, 340 + app.genCnt - 4, w * sc / 100 + 8, h * sc / 100 + 8, 16384, 0);
		}

		for (i = 0; i < 4; i++) {
			k = 1;
			t = 128;
			setHutiColor(app, 0);
			__setColor(app, 0x493324);
			// The highlight on the four items is hidden while the pad itself is being moved by key
			// (selItm non-zero).
			if (i == app.selAsk && app.selItm == 0) {
				__setColor(app, 0xffff00);
				k |= 4;
				t |= 16384;
			}
			draw_win_cur_area(app, 540, 170 + i * 110, 360, 80, t, 1, 100, 14 + i);
			drawString_sub_key(app, str[i], 720, 196 + i * 110, k, 14 + i);
		}
	}

	// 戻る (メニューから): 決定 (genFlg 1) なら位置を保存して, オプションに戻る
	void menu_setting_ret(GameLib app)
	{
		// The position is applied, stored and written to sys_save only when the player confirmed.
		// Otherwise the work fields are just cleared and key_pos_chg is not called.
		if (app.genFlg != 0) {
			key_pos_chg(app.selEqu, app.genCnt);
			key_pos_save(app, app.selEqu, app.genCnt);
			data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
		}
		app.genFlg = 0;
		app.genCnt = 0;
		app.selEqu = 0;
		app.selItm = 0;
		app.selUse = 0;
		kill_menu();
	}

	//-------------------------------------------------------------------------
	// 記録・トロフィー (メインメニュー右下, キー 36): 冒険の記録, トロフィー (trophy_set が game_center_save に
	// 記録する モード 0 の番号 1～: 5 つで 1 ページ, ページ selGrp, 行 selOpt) と報酬の受け取り,
	// サインイン・実績のボタン (右上, gpg_key_ctrl/draw)。genCnt は宝箱の総数 (menu_rireki_init)
	//-------------------------------------------------------------------------
	// トロフィーの数 (trophy_tbl の先頭のモード 0 の行)
	int rireki_trophy_num()
	{
		// Counts from the start of trophy_tbl up to the first row whose column 0 is not 0. Mode-0
		// rows must therefore come first, and at least one other row must follow them.
		int i;
		for (i = 0; trophy_tbl[i][0] == 0; i++) {
		}
		return i;
	}

	// トロフィー n (1～) の状態: 0 未獲得, 1 報酬待ち, 2 受け取り済み・報酬なし
	int rireki_trophy_stat(GameLib app, int n)
	{
		// Trophy n is earned when bit_data_get returns non-zero for bit n of game_center_save. A
		// reward is pending when n - 1 is within trophy_housyuu_get_hen_tbl and its variable is
		// still 0; trophies past that table go straight to state 2.
		if (bit_data_get(game_center_save, n, 32) == 0) {
			return 0;
		}
		if (n - 1 < trophy_housyuu_get_hen_tbl.Length && app.scr_hensu[trophy_housyuu_hen_get(n - 1)] == 0) {
			return 1;
		}
		return 2;
	}

	void menu_rireki_ctrl(GameLib app)
	{
		// Pages hold five trophies, so max rounds up: 12 trophies give (12 + 4) / 5 = 3 pages. A
		// menu_flick_chk result of 0 means normal input, and 2 or 3 jumps the flick to the first
		// or last page.
		int i, n;
		int num = rireki_trophy_num();
		int max = (num + 4) / 5;
		int ret = menu_flick_chk(app, app.selGrp, max - 1);

		if (ret == 0) {
			// A positive result is a page number plus one. Touching the current page only resets
			// the page-touch state.
			ret = page_window_touch_ctrl(app, 480, 286, 28, 36, max, app.selGrp);
			if (ret > 0) {
				if (ret - 1 != app.selGrp) {
					snd_req_sub(app, 24, 1);
					menu_flick_set(app, ret - 1, app.selGrp, 1, 0);
				} else {
					page_window_touch_init(app);
				}
			} else if ((app.joyCnt & 1225L) == 0L && (app.joyOldOffTrg & (0x1fL << 14)) != 0L || (app.joyTrg & _KEY_DIR_SELECT) != 0L) {
				// 行のタッチはその行を選び, 選んだ行 (決定も) の報酬が待っていれば受け取る
				if ((app.joyTrg & _KEY_DIR_SELECT) == 0L) {
					app.selOpt = get_sc_key_idx(app.joyOldOffTrg & (0x1fL << 14));
				}
				n = app.selGrp * 5 + app.selOpt + 1;
				if (n <= num && rireki_trophy_stat(app, n) == 1) {
					snd_req_sub(app, 24, 1);
					// The variable is set before the gold is added, so rireki_trophy_stat reports
					// 2 for this trophy from now on.
					app.scr_hensu[trophy_housyuu_hen_get(n - 1)] = 1;
					hen_gold_add(app, trophy_housyuu_gold_tbl[n - 1]);
					dialog(app, "報酬として" + get_str_large_num(app, trophy_housyuu_gold_tbl[n - 1], 1) + "ゴールドを受け取った！");
				}
			} else if ((app.joyCnt & 9L) != 0L) {
				// 上 (1)・下 (8) で行, 右 (64)・左 (128) でページ
				snd_req_sub(app, 23, 1);
				// Adding 4 modulo 5 steps back one row with wrapping, so up from row 0 gives row
				// 4. The wrap always covers five rows, even on a last page with fewer trophies.
				app.selOpt = (app.selOpt + (((app.joyCnt & 8L) != 0L) ? 1 : 4)) % 5;
			} else if ((app.joyCnt & 192L) != 0L) {
				// Left or right only starts the slide by setting menu_pos_spd_x, and only when the
				// target page exists. menu_flick_ctrl below is what changes selGrp.
				i = ((app.joyCnt & 64L) != 0L) ? 1 : -1;
				if (app.selGrp + i >= 0 && app.selGrp + i < max) {
					snd_req_sub(app, 23, 1);
					app.menu_pos_add_x = 0;
					app.menu_pos_spd_x = -i;
				}
			}
		} else if (ret == 2) {
			menu_flick_set(app, 0, app.selGrp, 1, 1);
		} else if (ret == 3) {
			menu_flick_set(app, max - 1, app.selGrp, 1, 1);
		}
		// On a page change the row goes back to 0. A pending jump (menu_flick_jump_idx 0 or more)
		// replaces selGrp and is then cleared.
		if (menu_flick_ctrl(app, ref app.selGrp, 1) != 0) {
			if (app.menu_flick_jump_idx >= 0) {
				app.selGrp = app.menu_flick_jump_idx;
				app.menu_flick_jump_idx = -1;
			}
			app.selOpt = 0;
		}
		gpg_key_ctrl(app);
	}

	void menu_rireki_draw(GameLib app)
	{
		int i, n, t, y, stat;
		int num = rireki_trophy_num();
		int max = (num + 4) / 5;
		// The rows and titles on the page are shifted by menu_pos_add_x so they slide with the
		// page during a flick.
		int x = app.menu_pos_add_x;

		window_draw(app, 6, 8, 780, 104, 8192, 0, 100);
		window_draw(app, 72, 117, 816, 436, 32, 0, 100);
		__setColor(app, 0xffffff);
		setShadowColor(app, 0);
		drawString_sub(app, "記録", 396, 16, 9);
		drawString_sub(app, "これまでの冒険の記録です。", 396, 16 + 30, 9);
		__setColor(app, 0x493324);
		drawString_sub(app, "倒した敵", 110, 160, 0);
		drawString_sub(app, get_str_large_num(app, sint_get(app, app.scr_hensu, 1260), 1), 700, 160, 1);
		drawString_sub(app, "開けた宝箱", 110, 230, 0);
		// genCnt holds the total chest count set by menu_rireki_init, shown as opened／total.
		drawString_sub(app, get_str_large_num(app, app.scr_hensu[1267], 1) + "／" + get_str_large_num(app, app.genCnt, 1), 700, 230, 1);
		drawString_sub(app, "トロフィー", 110, 280, 0);
		page_window_draw(app, 480, 286, 28, 36, max, app.selGrp, app.menu_pos_add_x, 960);
		for (i = 0; i < 5; i++) {
			n = app.selGrp * 5 + i + 1;
			if (n > num) {
				break;
			}
			y = 330 + i * 42;
			stat = rireki_trophy_stat(app, n);
			t = 128;
			if (i == app.selOpt) {
				t |= 16384;
			}
			draw_win_cur_area(app, 100 + x, y - 6, 760, 40, t, 1, 100, 14 + i);
			__setColor(app, 0x493324);
			// An unearned trophy shows a placeholder instead of its name from
			// notify_achievement_tbl.
			drawString_sub(app, stat == 0 ? "？？？？？？" : notify_achievement_tbl[n - 1][0], 120 + x, y, 0);
			if (stat == 1) {
				__setColor(app, 0xff0000);
				drawString_sub(app, "報酬を受け取る", 840 + x, y, 1);
			} else if (stat == 2 && n - 1 < trophy_housyuu_get_hen_tbl.Length) {
				drawString_sub(app, "受け取り済み", 840 + x, y, 1);
			}
		}
		gpg_key_draw(app);
	}

	// 戻る (メニューから): メインメニューに戻る
	void menu_rireki_ret(GameLib app)
	{
		// Resets the page and row so the next visit starts on the first trophy, then leaves
		// through menu_quest_ret.
		app.selOpt = 0;
		app.selGrp = 0;
		menu_quest_ret(app);
	}
}
