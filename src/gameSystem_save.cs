using UnityEngine;
using System;
using System.IO;

public partial class gameSystem {

	//----------------------------------
	// セーブ関連
	//----------------------------------
	// Record store: each record n is the file mem_path + "savedata" + n.
	//   0      system save (sys_save, 256 bytes)
	//   2-4    save slots 0-2 (19000 bytes: 7000 flag bytes, then 6000 shorts little-endian)
	//   5      quick save (same layout)
	//   6      paid currency (kakin_hensu, 20 shorts = 40 bytes)
	//   7-8    save slots 4-5 (slot 3 is the quick save)
	public const int SAVE_SYS = 256;						// システムセーブのサイズ (= sys_save.Length)
	// sys_save byte that marks the language / paid-shop save notice as seen (0 = not yet).
	// kakin_menu_draw shows the same notice while sys_save[58] is 0, so the byte is 58.
	public const int SYS_SAVE_LANGUAGE = 58;

	private string mem_path;								// 内部ストレージのパス (末尾に区切り付き)
	private string sdcard_path;								// SDカードのパス (null = 無し)
	private int storage_mode;								// データの保存先 0:内部 1:SDカード
	private string pack_name;								// パッケージ名

	private int[] sys_sav_tbl = { 2, 26, 6, 54, 22, 25, -1, 27, 28, -1, 65, 55, 31, 61, 9, 51, 45, 72, 88, 63, 3 };	// オプション項目 -> sys_save の位置 (-1 なし)
	private int save_clip_idx;								// save_clip の使用数
	private int game_q_save_data;							// クイックセーブの有無 -1:未確認 0:無し 1:有り
	private long game_q_save_flg;							// クイックセーブ要求 (移動フレーム数)
	private long game_q_save_wait;							// クイックセーブまでの待ち
	private float timerNotifySaveNow;						// セーブ中表示のタイマー
	private string codeNotifySaveNow = string.Empty;		// セーブ中表示の画像コード
	private int idxSaveCharHyo;								// セーブ中キャラの表情
	private sbyte[] file_cash_buff;							// ファイルキャッシュ
	private int first_exec_flg;								// 初回起動フラグ

	// Data files are read through sysFile from the zip archives in mem_path (or sdcard_path when
	// storage_mode is 1); the path is taken at each use since Binding sets mem_path at init.
	private SysFile _sysFile;
	private SysFile sysFile {
		get {
			if (_sysFile == null) {
				_sysFile = new SysFile();
			}
			if (storage_mode == 1 && sdcard_path != null) {
				_sysFile.path = sdcard_path;
			} else {
				_sysFile.path = mem_path;
			}
			return _sysFile;
		}
	}

	//-----------------------------------------------
	// レコードストア初期化
	//-----------------------------------------------
	// Makes sure the save folder exists. On failure shared_data.err_code is set and the boot
	// stops at phase 0.
	private void _initRecordStore(GameLib app) {
		try {
			if (mem_path == null || mem_path.Length == 0) {
				shared_data.err_code = 1;
				return;
			}
			if (!Directory.Exists(mem_path)) {
				Directory.CreateDirectory(mem_path);
			}
			shared_data.err_code = 0;
		} catch (Exception err) {
			shared_data.err_code = 1;
		}
	}

	// レコードのファイル名
	private string record_file_name(int idx) {
		return mem_path + string.Format("savedata{0}", idx);
	}

	//-----------------------------------------------
	// レコード書き込み
	//-----------------------------------------------
	/// <summary>
	/// Writes size bytes of data from start as record idx, replacing the whole file. Returns the
	/// byte count written, or -1 after 5 failed attempts.
	/// </summary>
	private int data_idx_save(GameLib app, sbyte[] data, int idx, int start, int size) {
		byte[] bWork;
		int ret, retry;
		FileStream fs0 = null;

		if (start + size > data.Length) {
			size = data.Length - start;
		}
		if (size < 0) {
			size = 0;
		}
		bWork = new byte[size];
		Buffer.BlockCopy(data, start, bWork, 0, size);

		for (retry = 0; retry < 5; retry++) {
			ret = 0;
			try {
				fs0 = new FileStream(record_file_name(idx), FileMode.Create, FileAccess.Write);
				fs0.Write(bWork, 0, size);
			} catch (Exception ex) {
				ret = 1;
			} finally {
				try {
					if (fs0 != null) {
						fs0.Close();
						fs0.Dispose();
						fs0 = null;
					}
				} catch (Exception ex) {
					ret = 1;
				}
			}
			if (ret == 0) {
				break;
			}
		}
		if (retry >= 5) {
			return -1;
		}
		return size;
	}

	//-----------------------------------------------
	// レコード読み込み
	//-----------------------------------------------
	/// <summary>
	/// Reads up to size bytes of record idx into data from index 0. Returns the byte count read,
	/// or -1 when the record is missing or unreadable (data is then unchanged).
	/// </summary>
	private int data_idx_load(GameLib app, sbyte[] data, int idx, int size) {
		byte[] bWork;
		string file_name;

		file_name = record_file_name(idx);
		try {
			if (!File.Exists(file_name)) {
				return -1;
			}
			bWork = File.ReadAllBytes(file_name);
		} catch (Exception ex) {
			return -1;
		}
		if (size > bWork.Length) {
			size = bWork.Length;
		}
		if (size > data.Length) {
			size = data.Length;
		}
		Buffer.BlockCopy(bWork, 0, data, 0, size);
		return size;
	}

	//-----------------------------------------------
	// レコード書き込み (short配列)
	//-----------------------------------------------
	// len is a count of shorts; each is stored as 2 bytes, low byte first.
	private int data_idx_save_short(GameLib app, short[] data, int idx, int start, int len) {
		sbyte[] work = new sbyte[len * 2];

		data_move_short2byte(work, data, 0, start, len);
		return data_idx_save(app, work, idx, 0, len * 2);
	}

	//-----------------------------------------------
	// レコード読み込み (short配列)
	//-----------------------------------------------
	// size is a count of bytes (two per short). Returns the byte count read, or -1.
	private int data_idx_load_short(GameLib app, short[] data, int idx, int size) {
		sbyte[] work = new sbyte[size];
		int ret;

		ret = data_idx_load(app, work, idx, size);
		if (ret > 0) {
			data_move_byte2short(data, work, 0, 0, ret / 2);
		}
		return ret;
	}

	//-----------------------------------------------
	// データ移動
	//-----------------------------------------------
	// dst[dst_idx..] = src[src_idx..], len bytes
	private void data_move_byte2byte(sbyte[] dst, sbyte[] src, int dst_idx, int src_idx, int len) {
		Buffer.BlockCopy(src, src_idx, dst, dst_idx, len);
	}

	// len shorts from src[src_idx..] to bytes at dst[dst_idx..], low byte first
	private void data_move_short2byte(sbyte[] dst, short[] src, int dst_idx, int src_idx, int len) {
		int i;

		for (i = 0; i < len; i++) {
			dst[dst_idx + i * 2] = (sbyte)(src[src_idx + i] & 0xff);
			dst[dst_idx + i * 2 + 1] = (sbyte)((src[src_idx + i] >> 8) & 0xff);
		}
	}

	// len shorts to dst[dst_idx..] from bytes at src[src_idx..], low byte first
	private void data_move_byte2short(short[] dst, sbyte[] src, int dst_idx, int src_idx, int len) {
		int i;

		for (i = 0; i < len; i++) {
			dst[dst_idx + i] = (short)((src[src_idx + i * 2] & 0xff) | ((src[src_idx + i * 2 + 1] & 0xff) << 8));
		}
	}

	//-----------------------------------------------
	// セーブ画面の項目描画
	//-----------------------------------------------
	// idx: データ番号 (0-4, save_item_make の sav_tmp_dat の行), add_x/add_y: 中の枠 (170,216 620x224) の左上,
	// mode 0: 切り抜きの外 (上の枠に番号, 下の枠にプレイ時間・ゴールド・難易度),
	// mode 1: 中の枠 (切り抜き): 隊列の先頭 3 人の名前と状態 (空きなら「データがありません」)
	private void save_item_draw(GameLib app, int idx, int add_x, int add_y, int csr, int mode) {
		int j, chr, bk_csr, bk_chr_idx;

		// ドラッグ中の隣のページが端を越えたときは描かない
		if (idx < 0 || idx >= 5) {
			return;
		}
		if (mode == 0) {
			// 中の枠をタッチしてデータを選ぶ (menu_proc のキー 18～21: menu_idx_start からの番号 + 4)
			if (app.menu_pos_add_x == 0 && app.genCnt == 0 && idx == csr && (app.sys_menu_pha == 25 || app.sys_menu_pha == 21)) {
				sys_key_req(18 + idx - app.menu_idx_start, add_x, add_y, 620, 224, 1, 2);
			}
			__setColor(app, 0xffffff);
			setShadowColor(app, 0);
			drawString_sub(app, app.menu_one_page_data[idx], add_x + 310, add_y - 91, 9);
			// 下の枠 (72,478): 空きは mode 1 で「-」を並べる
			if (app.sav_tmp_dat[idx][0] != 0) {
				menu_time_gold_draw(app, add_x - 44, add_y + 271, idx + 2);
			} else {
				menu_time_gold_draw(app, add_x - 44, add_y + 271, 1);
			}
			return;
		}
		if (app.sav_tmp_dat[idx][0] == 0) {
			__setColor(app, 0x493324);
			drawString_sub(app, "データがありません", add_x + 310, add_y + 115, 1);
			return;
		}
		// ply_stat_one_draw (mode 10) は menu_csr の行と save_item_chr_idx の隊列位置を読む
		bk_csr = app.menu_csr;
		bk_chr_idx = app.save_item_chr_idx;
		app.menu_csr = idx;
		for (j = 0; j < 3; j++) {
			chr = app.sav_tmp_dat[idx][113 + j];
			if (chr < 0) {
				continue;
			}
			__setColor(app, 0x493324);
			drawString_sub(app, app.sav_tmp_dat_name[idx][chr], add_x + 110 + j * 200, add_y + 25, 1);
			app.save_item_chr_idx = (short)j;
			ply_stat_one_draw(app, add_x + 45 + j * 200, add_y + 90, chr, 10, 0);
		}
		app.menu_csr = bk_csr;
		app.save_item_chr_idx = (short)bk_chr_idx;
	}

	//-----------------------------------------------
	// クリアセーブ作成
	//-----------------------------------------------
	// エンディングの後 (この後 clr_save_flg でセーブ画面へ): クリアの回数 scr_hensu[371] を数える
	// (0 でなければ次のエンディングはクレジットを飛ばす。セーブ一覧には下位 2 ビットが出る)
	private void clear_save_make(GameLib app) {
		app.scr_hensu[371]++;
	}
}
