using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
#if UNITY_ANDROID
#endif
#if UNITY_IPHONE
#endif
using System.Linq;

public partial class gameSystem
{
	//----------------------------------
	// バージョン情報
	//----------------------------------
	private VersionData[] ver_data = new VersionData[16];									// バージョンデータ（前回）

	//----------------------------------
	// ダウンロードファイル情報
	//----------------------------------
	private short[] data_download_tbl = new short[1];					// ダウンロードファイルインデックス番号
	private short[] data_download_sub_idx = new short[1];			// ダウンロードファイルインデックス番号　サブ
	private short[] data_download_sub_max = new short[1];			// ダウンロードファイル最大数　サブ
	private short[,] data_download_sub_tbl = new short[1,1];			// ダウンロードファイルインデックス番号　サブ
	// マップデータ番号テーブル [scr_hensu[421]] = { 脱出先マップ (-1 脱出不可), x, y, 次の scr_hensu[421] }
	private short[][] map_escape_tbl = {
		new short[]{ -1, 0, 0, -1 }, new short[]{ -1, 0, 0, -1 },
		new short[]{ 9, 18, 7, 9 },	// 2 草原 → はじまりの町
		new short[]{ -1, 0, 0, -1 }, new short[]{ -1, 0, 0, -1 }, new short[]{ -1, 0, 0, -1 },
		new short[]{ -1, 0, 0, -1 }, new short[]{ -1, 0, 0, -1 }, new short[]{ -1, 0, 0, -1 },
		new short[]{ -1, 0, 0, -1 },	// 9 はじまりの町
	};
	private short[] sub_download_file_tbl = {1};				// ダウンロードファイル数 (分割数)
	private string[] download_file_ext_tbl = {
		"bin",
		"ptx",
		"png",
		"txt",
		"ptx",
		"ptx",
		"ptx",
		"ptx",
		"ptx",
		"ptx",
		"png",
		"ptx",
		"ptx",
		"ptx",
	};

	//----------------------------------------------------------------
	// マップデータを読み込む
	//----------------------------------------------------------------
	public IEnumerator coroutine_map_res_read( GameLib app ){

		// 広告がオープンしていたら待ち
		if( admob_show_interstitial_flg!=0 || cb_show_interstitial_flg!=0 || map_ad_banner_show_flg!=0 ){
			for(;;){
				if( admob_show_interstitial_flg==0 && cb_show_interstitial_flg==0 && map_ad_banner_show_flg==0 ){
					break;
				}else{
					yield return 0;
				}
			}
		}

		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;

		if( coroutine_pha==1 ){
			if( app.fldNum != app.scr_hensu[460] || app.plaNum != app.scr_hensu[461] ){
				requestDownloadRewardBasedVideo( app, app.scr_hensu[460] );	// マップデータ追加に合わせて別場所に移行
				if( app.scr_hensu[460] <= 0 ){
					app.map_put_size_x = (short)((screen_width+(60-1))/60);
					app.map_put_size_y = (short)((screen_height+(60-1))/60);
					app.map_cel_size=60;
					app.map_cel_line_x=(short)((screen_width+(app.map_cel_size-1))/app.map_cel_size);
					app.mini_map_put_size_x=24;
					app.mini_map_put_size_y=24;
				}else{
					app.map_put_size_x = (short)((screen_width+(60-1))/60);
					app.map_put_size_y = (short)((screen_height+(60-1))/60);
					app.map_cel_size=60;
					app.map_cel_line_x=(short)((screen_width+(app.map_cel_size-1))/app.map_cel_size);
					app.mini_map_put_size_x=48;
					app.mini_map_put_size_y=48;
				}
				mov_yuka_chk_init(app);
				//--------------------------------------
				// マップ画像
				//--------------------------------------
				app.enco_chk_flg=0;
				gctrl_map_png_set(app, app.scr_hensu[460], app.scr_hensu[461]);
				GC.Collect();
				GC.WaitForPendingFinalizers();
				GC.Collect();
				Resources.UnloadUnusedAssets();
				yield return 0;

				map_emy_tbl_get(app, app.scr_hensu[460], app.scr_hensu[461]);
				app.fldNum=(sbyte)app.scr_hensu[460];
				app.plaNum=(sbyte)app.scr_hensu[461];

				GC.Collect();
				GC.WaitForPendingFinalizers();
				GC.Collect();
				Resources.UnloadUnusedAssets();
				yield return 0;

					// マップ上画像フォントセット
					if( app.scr_hensu[460] <= 0 ){
						char_font_set( app, 32 );
					}else{
						char_font_set( app, USER_KEY_BUTTON_MAX );
					}
				app.map_op_del_flg=false;
			}else if( app.map_op_del_flg ){
				// 同じ場所なのにマップオブジェクトを消去する時
					//--------------------------------------
					// マップ上画像フォントセット
					if( app.scr_hensu[460] <= 0 ){
						char_font_set( app, 32 );
					}else{
						char_font_set( app, USER_KEY_BUTTON_MAX );
					}
				ply_speed=1;
				app.map_op_del_flg=false;
			}

			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;
			//--------------------------------------
			// ＳＥＴ
			image_ptn_set_name_png(app, "set", 0, null, -1, 2, 120 );
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;

			//--------------------------------------
			// ＳＥＴ１
			image_ptn_set_name_png(app, "set1", 12, null, -1, 20, 120 );
			//--------------------------------------
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;
			//--------------------------------------
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;
		}
			coroutine_pha=2;

		app.mapNum=(app.scr_hensu[460]<<2)+app.scr_hensu[461];

 		//--------------------------------------
 		gctrl_gchr_init(app);				// カスタムキャラクタのポインタを初期化
		gchr_init(app);

		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;

		string buff;
		// スクリプトの初期化
		buff=string.Format("{0}_{1:D3}", "mstr", 0);

			int scr_size=file_read(buff, app.scr_data, 0, app.scr_data.Length);
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;
			buff=string.Format("{0}_{1:D3}", "mstr", app.scr_hensu[460]+1);
			scr_size += file_read( buff, app.scr_data, scr_size, app.scr_data.Length );
			scr_init( app, 0, scr_size );

		app.scr_hensu[251]=3;
		effect_work_init();
		app.air_ship_ofy=0;
		app.air_ship_addy=0;
		if( app.scr_flg[62]!=0 && app.scr_hensu[460] <= 0 ){
			app.air_ship_ofy=18;
			app.scr_flg[62]=0;
			app.scr_flg[37]=(sbyte)airship_typ_get(app);
			app.scr_flg[58]=0;
			if( app.scr_flg[53]==3 ){
				efe_set(app, 11, 4, 480, 320, 0);
				app.scr_flg[53]=0;
			}
		}
		if( app.continue_flg!=0 ){
			if( app.scr_flg[37]==2 || app.scr_flg[37]==5 ){
				app.air_ship_ofy=18;
			}
			if( app.scr_flg[60]!=0 ){
				app.map_name_cancel=1;
			}
		}

		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;

		// ゲームをはじめから始める処理（CONTINUE継続でない場合）
		if( app.continue_flg==0 ) {
			for(int i=0; i<20; i++) {
				// ニクの実結果が有る場合は何もしない
				if( app.niku_reset_cancel_flg!=0 && i<2 ) continue;
				app.scr_hensu[40+i]=0;
			}
			// リログ対策 20130622
			app.encounter_init_flg=1;
			sp_chr_init( app );
		}else{
			// 次の戦闘の敵の強さを決める
			if( app.scr_hensu[471]==0 && app.scr_hensu[1255]==0 && app.scr_hensu[1268]>=0 && app.scr_hensu[1268]+1 < 5 ) {
				app.scr_hensu[471] = (short)( srnd(app)%4+1 );
			}
		}
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;

 		app.scr_hensu[422]=0;
 		app.mnuFlg=0;
 		app.selMnu=0;
 		app.map_rewrite_flg=1;
 		app.joy_wait=8;
 		app.map_effect_mode=0;
		app.null_parts_map_num = app.scr_hensu[460];

 		//--------------------------------------
		int idx=app.scr_hensu[461];
		app.OldmapNum=app.mapNum;
		idx &= 15;	// マップ番号（侵入箇所別）
		gctrl_map_ptn_tbl_get( app, app.scr_hensu[460], idx );
		map_ex_ptn_tbl_get( app, app.scr_hensu[460], idx );
		app.scr_min_x=app.scr_min_y=0;
		app.scr_max_x=app.map_size_x*60;
		app.scr_max_y=app.map_size_y*60;

			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;

		if( app.scr_hensu[451]==0 ){
			gctrl_v2_scr_data_set( app, 0, app.scr_hensu[4085], 0, 0, (short)((screen_width+(60-1))/60), (short)((screen_height+(60-1))/60), screen_width, screen_height );
 			gctrl_v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
		}else{
 			v2_scr_cnt_set(app, 1);
			gctrl_v2_scr_data_set( app, 0, 0, 0, 0, (short)(((screen_width+(60-1))/60+1)/2), (short)((screen_height+(60-1))/60), screen_width/2, screen_height );
 			gctrl_v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
			gctrl_v2_scr_data_set( app, 1, 1, screen_width/2, 0, (short)(((screen_width+(60-1))/60+1)/2), (short)((screen_height+(60-1))/60), screen_width/2, screen_height );
 			gctrl_v2_scr_stop_set(app, 1, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
		}
		gctrl_v2_scr_push( app, 0 );

			gctrl_map_height_get( app, app.scr_hensu[460], idx );

			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;

			// マップ通行判定
			gctrl_map_stop_get( app, app.scr_hensu[460], idx );

			//マップ座標イベント設定
			gctrl_map_worp_get( app, app.scr_hensu[460], idx );
 		//--------
 		app.map_scroll_hosei_flg=1;
		// 声データのインデックス
		if( app.scr_flg[60]==0 ){
			app.scr_flg[59]=0;
		}else{
			if( app.scr_flg[60]==1 ){
				app.scr_flg[59]=1;
			}else{
				app.scr_flg[59]=3;
			}
			app.scr_flg[60]=0;
		}

			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;

		//--------------------------------------
		// 戦闘ステージデータのインデックス
		app.scr_btl_field=-1;
		if( app.scr_flg[53]>=2 ){
			efe_set(app, 11, 4, 480, 320, 0);
			app.scr_flg[53]=0;
		}
		//--------------------------------------
		if(map_escape_tbl[app.scr_hensu[421]][0]!=9999) {
			app.scr_hensu[429]=0;
		}

 		app.niku_reset_cancel_flg = 0;

		btl_wait_jyoken_reset(app);
		btl_eve_work_init( app );
		cock_half_wait_init( app );
		map_top_obj_init( app );

 		coroutine_pha=0;
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();
		Resources.UnloadUnusedAssets();

		//--------------------------------------
		// あまり値抑止
		if( app.scr_hensu[1255] < 0 ) app.scr_hensu[1255] = 0;
		if( app.scr_hensu[1257] < 0 ) app.scr_hensu[1257] = 0;
	}

	//----------------------------------------------------------------
	// データダウンロード（ダウンロード URL 指定は必要数取得）
	//----------------------------------------------------------------
	public IEnumerator coroutine_data_download( GameLib app ){
		string url = "https://files.example/apk_files/APP_ID/";

		bool time_out_flg = false;

		string path;
		if (storage_mode == 1) {
			path = sdcard_path;
		} else {
			path = mem_path;
		}
		string fname;
		string local_fname;
		WWW www;
		if( sub_download_file_tbl[data_download_tbl[data_download_idx]]>1 ) {
			// アーカイブファイルメインデータ
			if (data_download_sub_idx[data_download_tbl[data_download_idx]]==0) {
				fname = string.Format( "{0}{1, 2:d2}_hs.bin", dl_fname, data_download_tbl[data_download_idx] );		// ハッシュ取得
				local_fname = string.Format( "{0}{1, 2:d2}_hs.bin", "data", data_download_tbl[data_download_idx] );		// ハッシュ取得
				www = new WWW(url + fname);
				yield return www;
		
				// HTTP 受信完了後
				if (www.error == null) {
					down_file_write( path + local_fname, www.bytes );
				} else {
					data_download_end_flg = 2;	// ダウンロードエラー
				}
				www.Dispose();
				www = null;
				if( data_download_end_flg==1 ) {
					data_download_end_flg=0;
				} else {
					yield break;
				}
			}
			fname = string.Format("X{0, 2:d2}{1}{2, 2:d2}_hs.bin", data_download_sub_tbl[data_download_tbl[data_download_idx],data_download_sub_idx[data_download_tbl[data_download_idx]]], dl_fname, data_download_tbl[data_download_idx], dl_fname, data_download_tbl[data_download_idx]);		// ハッシュ取得
			local_fname = string.Format("X{0, 2:d2}{1}{2, 2:d2}_hs.bin", data_download_sub_tbl[data_download_tbl[data_download_idx],data_download_sub_idx[data_download_tbl[data_download_idx]]], "data", data_download_tbl[data_download_idx], "data", data_download_tbl[data_download_idx]);		// ハッシュ取得
		} else {
			fname = string.Format("{0}{1, 2:d2}_hs.bin", dl_fname, data_download_tbl[data_download_idx]);		// ハッシュ取得
			local_fname = string.Format("{0}{1, 2:d2}_hs.bin", "data", data_download_tbl[data_download_idx]);		// ハッシュ取得
		}

		// タイムアウトを監視する
		www_load_size=0;
		photon_www_time_out=DateTime.Now;
		photon_www_time_out=photon_www_time_out.AddSeconds(10);

		www = new WWW(url + fname);	// バイナリ

		// タイムアウトチェック
		while( !www.isDone && time_out_flg == false ) {
			if( System.DateTime.Compare( photon_www_time_out , System.DateTime.Now ) < 0 ) {
				time_out_flg = true;
			}
			yield return 0;
		}

		if (www.error == null && time_out_flg==false ) {
			down_file_write( path + local_fname, www.bytes );
			if( data_download_end_flg==1 ) {		// マップ、会話データ等のバイナリが正常に完了した場合
				data_download_end_flg=0;

				// ダウンロードデータの表記
				if( sub_download_file_tbl[data_download_tbl[data_download_idx]]>1) {
					fname = string.Format("X{0, 2:d2}{1}{2, 2:d2}.bin", data_download_sub_tbl[data_download_tbl[data_download_idx],data_download_sub_idx[data_download_tbl[data_download_idx]]], dl_fname, data_download_tbl[data_download_idx]);		// バイナリ取得
					local_fname = string.Format("X{0, 2:d2}{1}{2, 2:d2}.bin", data_download_sub_tbl[data_download_tbl[data_download_idx],data_download_sub_idx[data_download_tbl[data_download_idx]]], "data", data_download_tbl[data_download_idx]);		// バイナリ取得
				} else {
					fname = string.Format("{0}{1, 2:d2}.{2}", dl_fname, data_download_tbl[data_download_idx], download_file_ext_tbl[data_download_tbl[data_download_idx]]);		// バイナリ取得
					local_fname = string.Format("{0}{1, 2:d2}.{2}", "data", data_download_tbl[data_download_idx], download_file_ext_tbl[data_download_tbl[data_download_idx]]);		// ローカルに保存するバイナリ名
				}
				www_load_size=0;
				photon_www_time_out=DateTime.Now;
				photon_www_time_out=photon_www_time_out.AddSeconds(10);

				www = new WWW(url + fname);		// バイナリ取得
				while( !www.isDone && time_out_flg==false ) {
					if( www.error==null ) {
						data_download_progress_add = (short)(www.progress*100);

						// タイムアウトチェック
						if( System.DateTime.Compare( photon_www_time_out , System.DateTime.Now ) < 0 ) {
							time_out_flg = true;
						}

						// 少しでもデータを受信したらタイムアウト監視時間を増やす。
						if( www.bytesDownloaded != www_load_size ) {
							www_load_size = www.bytesDownloaded;
							photon_www_time_out=DateTime.Now;
							photon_www_time_out=photon_www_time_out.AddSeconds(1);
						}
						if( data_download_progress_keep != www.progress ) {
							data_download_progress_keep = www.progress;
							data_download_progress_time_out = 0;
						}
					} else {
						break;
					}
					yield return 0;
				}

				if(time_out_flg==false && www.error == null ) {
					data_download_progress_add = (short)(www.progress*100);
				}

				// HTTP 受信完了後
				if (www.error == null && time_out_flg==false) {
					data_download_progress_add = 100;
					yield return 0;
					down_file_write( path + local_fname, www.bytes );
				} else {
					data_download_end_flg = 2;	// ダウンロードエラー
					data_download_progress_add = 0;
					data_download_progress_time_out = 0;
					data_download_progress_keep = 0;
				}
			} else {
				data_download_end_flg = 3;	// ハッシュテーブルと異なる場合
				data_download_progress_add = 0;
				data_download_progress_time_out = 0;
				data_download_progress_keep = 0;
			}
		} else {
			data_download_end_flg = 2;	// ダウンロードエラー
			data_download_progress_add = 0;
			data_download_progress_time_out = 0;
			data_download_progress_keep = 0;
		}
		www.Dispose();
		www = null;
	}

	//----------------------------------------------------------------------------
	// データチェック（アルゴ・Ｒ）
	//----------------------------------------------------------------------------
	public IEnumerator coroutine_data_chk( GameLib app ){
		string url = "https://files.example/apk_files/APP_ID/";
		string fname = string.Format("{0}{1, 2:d2}_hs.bin", dl_fname, data_download_idx);		// ＭＤ５チェックサム取得
		string local_fname = string.Format("{0}{1, 2:d2}_hs.bin", "data", data_download_idx);		// ＭＤ５チェックサム取得

		bool time_out_flg = false;
		WWW www = new WWW( url+fname );

		while(www.isDone==false && time_out_flg == false) {
			if( www.error == null ) {
				data_download_progress_add = (short)(www.progress*100);
				if( data_download_progress_keep != www.progress ) {
					data_download_progress_keep = www.progress;
					data_download_progress_time_out = 0;
				} else {
					data_download_progress_time_out++;
					if( data_download_progress_time_out>=300 ) {
						time_out_flg = true;
					}
				}
			} else {
				break;
			}
			yield return 0;
		}

		if( time_out_flg==false ) {
			if( www.error == null ) {
				data_download_progress_add = (short)(www.progress*100);
			}
			yield return www;
		}

		// HTTP 受信完了後
		if (www.error == null && time_out_flg==false ) {
			data_download_progress_add = 100;
			yield return 0;
			string path;
			if (storage_mode == 1) {
				path = sdcard_path;
			} else {
				path = mem_path;
			}
			if (www.bytes.Length == 16 ) {
			    ver_file_write( path + local_fname, www.bytes );
			} else {
				data_download_end_flg = 2;	// バイナリ異常でダウンロードエラー
				data_download_progress_add = 0;
				data_download_progress_time_out = 0;
				data_download_progress_keep = 0;
			}
		} else {
			data_download_end_flg = 2;	// ダウンロードエラー
			data_download_progress_add = 0;
			data_download_progress_time_out = 0;
			data_download_progress_keep = 0;
		}
		www.Dispose();
		www = null;
	}

	//----------------------------------------------------------------
	// バージョンファイルダウンロード
	//----------------------------------------------------------------
	public IEnumerator coroutine_ver_download( GameLib app ){
		string url = "https://files.example/apk_files/APP_ID/";

		bool time_out_flg = false;
		string fname = app.download_file_name;
		// タイムアウトを監視する
		www_load_size=0;
		photon_www_time_out=DateTime.Now;
		photon_www_time_out=photon_www_time_out.AddSeconds(10);

		WWW www = new WWW( url+fname );
		while(www.isDone==false && time_out_flg == false ) {
			if( System.DateTime.Compare( photon_www_time_out , System.DateTime.Now ) < 0 ) {
				time_out_flg = true;
			}
			yield return 0;
		}
		if (www.error == null && time_out_flg==false) {
			app.download_text = www.text;
			data_download_end_flg = 1;
		} else {
			data_download_end_flg = 2;	// ダウンロードエラー
			data_download_progress_add = 0;
			data_download_progress_time_out = 0;
			data_download_progress_keep = 0;
		}
		www.Dispose();
		www = null;
	}

	//-----------------------------------------------
	// ダウンロードファイル書き込み
	//-----------------------------------------------
	private void down_file_write(string path, byte[] data) {
		try {
			File.WriteAllBytes(path , data );
			data_download_end_flg=1;
		} catch( Exception err ) {
			data_download_end_flg=3;
		}
	}

	//-----------------------------------------------
	// ダウンロードファイル書き込み（ハッシュ保存用）
	//-----------------------------------------------
	private void ver_file_write(string path, byte[] data) {
		byte[] org=null;
		try {
			org = File.ReadAllBytes(path);

			int i;
				for(i=0; i<org.Length; i++) {
					if( i>=16 || org[i] != data[i] ) {
						i=9999;
						break;
					}
				}
				data_download_end_flg=1;
				if(i==9999 || org.Length != data.Length) {
					File.WriteAllBytes(path , data );
				}
		} catch( Exception err ) {
			if(org==null) {
				try {
					File.WriteAllBytes(path , data );
					data_download_end_flg=1;
				} catch( Exception err2 ) {
					data_download_end_flg=3;
				}
			} else {
				data_download_end_flg=3;
			}
		}
	}

	//-----------------------------------------------
	// ファイルのチェックサムをチェック
	//-----------------------------------------------
	private bool chk_md5( string fname, string fname_hs ) {
		bool f = false;
		if( File.Exists( fname ) && File.Exists( fname_hs  ) ){
			if( data_download_hash_chk_flg==0 ) {
				try {
					byte[] buf = File.ReadAllBytes( fname );
					byte[] buf_hs = File.ReadAllBytes( fname_hs );
					MD5CryptoServiceProvider md5Provider = new MD5CryptoServiceProvider();
					byte[] hash = md5Provider.ComputeHash(buf);
					f = true;
					for( int i=0; i<hash.Length; i++ ) {
						if( buf_hs[i]!=hash[i] ) {
							f = false;
							break;
						}
					}
				} catch( Exception err ) {
					f = false;
				}
			} else {
				f=true;
			}
		}
		return f;
	}

	//-----------------------------------------------
	// データのみのダウンロード数
	//-----------------------------------------------
	private int get_all_data_download_max() {
		int i;
		int max=data_download_max;
		//--------------------------
		// ハッシュ分を初期に設定
		for( i=0; i<data_download_max; i++ ) {
			if( sub_download_file_tbl[data_download_tbl[i]]>1 ) {
				max+=data_download_sub_max[data_download_tbl[i]];
				max--;
			}
		}
		return max;
	}
	private int get_all_data_download_idx(int mode) {
		int i;
		int idx=data_download_idx;
		//--------------------------
		for( i=0; i<data_download_max; i++ ) {
			if( sub_download_file_tbl[data_download_tbl[i]]>1 ) {
				idx+=data_download_sub_idx[data_download_tbl[i]];
			}
		}
		if( mode !=0 && sub_download_file_tbl[data_download_tbl[data_download_idx]]>1 && data_download_sub_idx[data_download_tbl[data_download_idx]] >= data_download_sub_max[data_download_tbl[data_download_idx]] ) {
			idx--;
		}
		return idx;
	}
	//-----------------------------------------------
	// アーカイブファイル作成
	//-----------------------------------------------
	private int sub_download_file_make(string str, int idx) {
		int i, ff;
		int f=0;
		int size;
		//--------------------------
		ff = sub_download_file_tbl[idx];
		string buf;
		FileStream fwr = null;
		FileStream frd = null;
		byte[] buffer =new byte[1048576];
		string buff=string.Format("{0}{1}{2, 2:d2}.{3}", str, "data", idx, download_file_ext_tbl[idx]);
		try {
			fwr = new FileStream(buff, FileMode.Create, FileAccess.Write);
			for(i=0; i<sub_download_file_tbl[idx]; i++) {
				buf=string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}.bin", str, i, "data", idx);
				frd = File.OpenRead( buf );
				while((size=frd.Read(buffer, 0, buffer.Length)) != 0) {
					fwr.Write(buffer, 0, size);
				}
				frd.Close();
				frd.Dispose();
				frd=null;
			}
		} catch( Exception err ) {
			f=-1;
		} finally {
			if(fwr!=null) {
				fwr.Close();
				fwr.Dispose();
			}
			if(frd!=null) {
				frd.Close();
				frd.Dispose();
			}
			if( f != 0 ) {
				try{
					if( File.Exists(buff)==true ) {
						File.Delete(buff);
					}
				}catch( Exception err ) {
				}
			}
		}
		return f;
	}

	//-----------------------------------------------
	// バージョンファイル内でラベルタイプを調べる
	//-----------------------------------------------
	private void ver_text_chk( string text ) {
		string c;
		string buf;
		int[] num = new int[USER_KEY_BUTTON_MAX];
		int i, j, idx;
		StringBuilder sb = new StringBuilder();

		if( text.IndexOf("[START]")>=0 && text.IndexOf("[END]")>=0 ) {
			StringReader sr1=new StringReader(text);
			idx=0;
			while(sr1.Peek()>=0) {
				c = sr1.ReadLine();
				if( c=="[START]" || c=="[END]" ){
				} else {
					buf=string.Empty;
					j=0;
					sb.Length = 0;
					for(i=0; i<c.Length; i++) {
						char a=c[i];
						//--------------
						// 全角チェック
						if( a>=0xff10 && a<=0xff19 ) {
							a=(char)(a-0xff10+'0');		// 全角数字を半角数字に変更
						} else if( a>=0xff21 && a<=0xff3a ) {
							a=(char)(a-0xff21+'A');		// 全角英大文字を半角英大文字に変更
						} else if( a>=0xff41 && a<=0xff5a ) {
							a=(char)(a-0xff41+'a');		// 全角英小文字を半角英小文字に変更
						} else if( a==0xff0c ) {
							a=(char)0x2c;	// ','
						} else if( a==0xff1d ) {
							a=(char)0x3d;	// '='
						}
						// ','か"半角数字"のみ
						if( (a>=0x30 && a<=0x39) || (a>=0x41 && a<=0x5a) || (a>=0x61 && a<=0x7a) || a==0x2c || a=='=' ) {
							if( buf==string.Empty ) {
								if( a!='=' && a!=' ' ) {
									sb.Append(a);
								} else if( a=='=' ) {
									buf = sb.ToString();
									sb.Length = 0;
								}
							}else{
								if( a!=' ' && a!=',' && a!='\t' && a!='\r' && a!='\n' && a!='\0' ) {
									sb.Append(a);
								}
								if( a==',' || a=='\0' || a=='\n' ) {
									if( j < num.Length ) {
										try {
											num[j] = int.Parse(sb.ToString());
										} catch( Exception err ) {
											num[j] = 0;
										}
										j++;
										sb.Length = 0;
									}
								}
							}
						}
					}
					if(buf != string.Empty) {
						if(sb.Length > 0 && j<num.Length) {
							try {
								num[j] = int.Parse(sb.ToString());
							} catch( Exception err ) {
								num[j] = 0;
							}
							j++;
						}
						ver_data[idx].label = buf;
						ver_data[idx].value_cnt = j;
						for(i=0; i<j; i++) {
							ver_data[idx].value[i]=num[i];
						}
						idx++;
					}
				}
			}
			sr1.Close();
			}
	}

	//-----------------------------------------------
	// お守りチケット初期化
	//-----------------------------------------------
	private void InitTicket( GameLib app )
	{
		app.sys_save[142] = 0;

		for( int i=0; i<app.ticket_hensu.Length; i++ ) app.ticket_hensu[i] = 0;
		for( int i=0; i<app.ticket_hensuD1.Length; i++ ) app.ticket_hensuD1[i] = 0;
		for( int i=0; i<app.ticket_hensuD2.Length; i++ ) app.ticket_hensuD2[i] = 0;

		// 加算してからSET
		AddTicket( app, 0 ); SetTicket( app );
	}

	// お守りチケット取得
	public int GetTicket( GameLib app )
	{
		return app.ticket_hensu[17];
	}
	// お守りチケット加算
	private void AddTicket( GameLib app, int value )
	{
		int add_result = GetTicket( app ) + value;
		sbyte add_value = add_result <= 99 ? (sbyte)add_result : (sbyte)99;

		// 加算する
		for( int i=0; i<app.ticket_hensu.Length; i++ ) app.ticket_hensu[i] = add_value;
		for( int i=0; i<app.ticket_hensuD1.Length; i++ ) app.ticket_hensuD1[i] = add_value;
		for( int i=0; i<app.ticket_hensuD2.Length; i++ ) app.ticket_hensuD2[i] += (sbyte)value;

		// セーブデータを更新
		app.sys_save[142] = (sbyte)(add_value+23);
		data_idx_save( app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON );
	}
	// お守りチケットSET
	private void SetTicket( GameLib app )
	{
		sbyte set_value = (sbyte)(app.sys_save[142]-23);
		for( int i=0; i<app.ticket_hensu.Length; i++ ) app.ticket_hensu[i] = set_value;
		for( int i=0; i<app.ticket_hensuD1.Length; i++ ) app.ticket_hensuD1[i] = set_value;
		for( int i=0; i<app.ticket_hensuD2.Length; i++ ) app.ticket_hensuD2[i] = (sbyte)(srnd(app)%99);

		// 最後にデータを取得
		app.ticket_hensu[17] = set_value;
	}

	//-----------------------------------------------
	// 課金初期化
	//-----------------------------------------------
	private void kakin_dat_init(GameLib app) {
		int i=0;
		for(; i<app.kakin_hensu.Length; i++) {
			app.kakin_hensu[i]=0;
		}
		i=0;
		for(; i<app.kakin_hensuD.Length; i++) {
			app.kakin_hensuD[i]=0;
		}
		i=0;
		for(; i<app.kakin_hensuD2.Length; i++) {
			app.kakin_hensuD2[i]=0;
		}
		i=0;
		for(; i<app.kakin_hensuD3.Length; i++) {
			app.kakin_hensuD3[i]=0;
		}
	}
	//-----------------------------------------------
	// 課金DATA read
	//-----------------------------------------------
	public void kakin_dat_read(GameLib app) {
		data_idx_load_short(app, app.kakin_hensu, 6, app.kakin_hensu.Length*2);
		// 記録が無い (書いた印の kakin_hensu[2] が 0 のまま): 初回起動と同じく 0 個で書いておく
		if(app.kakin_hensu[2] == 0) {
			app.kakin_hensu[2] = 1;
			kakin_dat_set(app,0,1);
		}
		int num=sint_get(app, app.kakin_hensu, 0)^273;
		int i=0;
		for(; i<app.kakin_hensuD.Length/2; i++) {
			sint_set(app, app.kakin_hensuD, i*2, num);
		}
		i=0;
		for(; i<app.kakin_hensuD2.Length/2; i++) {
			sint_set(app, app.kakin_hensuD2, i*2, srnd(app)%10000);
		}
		i=0;
		for(; i<app.kakin_hensuD3.Length/2; i++) {
			sint_set(app, app.kakin_hensuD3, i*2, srnd(app)%10000);
		}
	}
	//-----------------------------------------------
	// 課金Date Get
	//-----------------------------------------------
	private int kakin_dat_get(GameLib app) {
		return sint_get(app, app.kakin_hensu, 0)^273;
	}
}
