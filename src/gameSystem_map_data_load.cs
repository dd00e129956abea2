/*
 * Collects several helpers for gameSystem. The kakin value is stored XORed with 0x0111 and
 * mirrored into three more arrays. Map images are loaded in stages and freed together. An iCade
 * option screen is drawn and edited every frame. Ueki and harvest timers are kept as split UTC
 * date fields. A one-file download state machine is polled for its progress. Map drawing and the
 * map readers share app.any_buff as scratch space, so each reader must finish with it before the
 * next map_data_read call overwrites it.
 */
using System;using System.Collections;using System.Collections.Generic;
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Adds num to the decoded kakin value and caps it at 99999. For example, a stored value that
	/// decodes to 100, plus 50, is stored back as 150 ^ 0x0111. kakin_hensuD receives the plain
	/// total and D2 and D3 receive num. Each of those arrays holds two slots per entry, so they are
	/// indexed as i * 2.
	/// </summary>
	void kakin_dat_add(GameLib app, int num, int save_flg)
	{int i;
	int key_val;
	key_val = sint_get(app, app.kakin_hensu, 0) ^ 0x0111;
	key_val += num;
	if (key_val > 99999)
	{
		key_val = 99999;}
	sint_set(app, app.kakin_hensu, 0, key_val ^ 0x0111);
	// Only when save_flg is nonzero are the bytes written out and the point display updated;
	// otherwise the change exists in memory only.
	if (save_flg != 0)
	{
		data_idx_save_short(app, app.kakin_hensu, 6, 0, (int)app.kakin_hensu.Length);
		kakin_point_update(app);}
	for(i = 0; i < app.kakin_hensuD.Length / 2; i++)
	{		sint_set(app, app.kakin_hensuD, i * 2, key_val);}
	for(i = 0; i < app.kakin_hensuD2.Length / 2; i++)
	{		sint_add(app, app.kakin_hensuD2, i * 2, num);}
	for(i = 0; i < app.kakin_hensuD3.Length / 2; i++)
	{		sint_add(app, app.kakin_hensuD3, i * 2, num);}}
	/// <summary>
	/// Replaces the kakin value with num. It adds the difference num - old_val to D2 and D3, so
	/// they move by the same step as the main value, while D takes the new value directly. No 99999
	/// cap is applied here.
	/// </summary>
	public void kakin_dat_set(GameLib app, int num, int save_flg)
	{int i;
	int old_val;
	old_val = sint_get(app, app.kakin_hensu, 0) ^ 0x0111;
	sint_set(app, app.kakin_hensu, 0, num ^ 0x0111);
	if (save_flg != 0)
	{
		data_idx_save_short(app, app.kakin_hensu, 6, 0, (int)app.kakin_hensu.Length);
		kakin_point_update(app);}
	for(i = 0; i < app.kakin_hensuD.Length / 2; i++)
	{		sint_set(app, app.kakin_hensuD, i * 2, num);}
	for(i = 0; i < app.kakin_hensuD2.Length / 2; i++)
	{		sint_add(app, app.kakin_hensuD2, i * 2, num - old_val);}
	for(i = 0; i < app.kakin_hensuD3.Length / 2; i++)
	{		sint_add(app, app.kakin_hensuD3, i * 2, num - old_val);}}
	/// <summary>
	/// Returns the decoded value minus chk, so a negative result means the value is below chk. For
	/// example, a value of 30 with chk 50 gives -20.
	/// </summary>
	int kakin_dat_cmp(GameLib app, int chk)
	{int key_val;
	key_val = sint_get(app, app.kakin_hensu, 0) ^ 0x0111;
	key_val -= chk;
	return key_val;}
	/// <summary>
	/// Frees the same image slots that map_img_set loads, under matching gamPha and map_op_del_flg
	/// tests.
	/// </summary>
	public void map_img_free(GameLib app)
	{int i;
	image_delete(app, 31);
	image_delete(app, 44);
	image_delete(app, 60);
	// Images 8 and 39 are loaded only when map_op_del_flg is false, so they are freed
	// under the same test.
	if (!app.map_op_del_flg)
	{		image_delete(app, 8);
		image_delete(app, 39);}
	image_delete(app, 59);
	image_delete(app, 38);
	if (app.gamPha == 13)
	{
		app_image_delate(app);}
	image_delete(app, 35);
	image_delete(app, 36);
	image_delete(app, 46);
	image_delete(app, 47);
	if (app.gamPha == 13 || app.gamPha == 41)
	{		image_delete(app, 57);
		image_delete(app, 58);
		image_delete(app, 0);
		image_delete(app, 12);
		image_delete(app, 11);
		image_delete(app, 49);
		image_delete(app, 51);
		image_delete(app, 50);
		image_delete(app, 56);
		if (app.gamPha == 41)
		{			image_delete(app, 1);
			image_delete(app, 2);
			image_delete(app, 27);}}
	// The font slot 199 filled by map_img_set is unloaded, and both references are cleared before
	// the collections below, so the asset has no live references left.
	for(i = 0; i < 1; i++)
	{		Resources.UnloadAsset (tex_font_res[i]);
		tex_font_res[i] = null;
		tex_tbl[199 + i] = null;}
    // Collecting, waiting for finalizers and collecting again releases objects freed by finalizers
    // before Resources.UnloadUnusedAssets runs.
    System.GC.Collect (); 
    System.GC.WaitForPendingFinalizers ();
    System.GC.Collect ();
	Resources.UnloadUnusedAssets ();
}

	/// <summary>
	/// Runs one loading stage chosen by map_img_set_cnt and returns 1 when that stage is handled. A
	/// value that matches no stage returns 0 and counts up reset_cnt, but the tenth 0 in a row is
	/// turned into 1 so the caller cannot stall.
	/// </summary>
	public int map_img_set(GameLib app)
	{int count;
	int ret_s;
	ret_s = 0;
	if (map_img_set_cnt == Glb.Def.IMG_MAP_SET_FONT)
	{
		for (count=0 ; count<1 ; count++)
		{			tex_font_res[count] = Resources.Load ("font/ume-tgc5_" + count) as Font;
			tex_tbl[199+count] = (Texture2D)tex_font_res[count].material.mainTexture;}
		ret_s = 1;
	}
	else
	if (map_img_set_cnt == Glb.Def.IMG_MAP_SET_JYOU)
	{
		image_ptn_set_name_png(app, "set",31, sys00_ptn, 0, 5, 120);
		// The extra set images load only when sys_img_read is true. Images 39 and 8 also need
		// map_op_del_flg to be false, and images 59 and 38 need ad_disable_chk() to be false.
		if (app.sys_img_read == true)
		{			image_ptn_set_name_png(app, "set",44, sys01_ptn, 399, 6, 120);
			image_ptn_set_name_png(app, "set",60, null, -1, 23, 120);
			if (!app.map_op_del_flg)
			{				image_ptn_set_name_png(app, "set1",39, null, -1, 25, 120);
				image_ptn_set_name_png(app, "set",8, null, -1, 12, 120);}
			if (!ad_disable_chk())
			{				image_ptn_set_name_png(app, "set",59, sys06_ptn, 646, 22, 120);
				image_ptn_set_name_png(app, "set",38, null, -1, 9, 120);}}
		if (app.gamPha == 13)
		{
			app_image_load();}
		menu_bup_img_set(app);
		ret_s = 1;
	}
	else
	if (map_img_set_cnt == Glb.Def.IMG_MAP_SET_HIJYOU)
	{
		// Everything through gctrl_map_png_set runs only in gamPha 13 or 41. The stage still
		// returns 1 in other phases.
		if (app.gamPha == 13 || app.gamPha == 41)
		{			map_chr_img_set(app, app.scr_hensu[460]);
			if (app.kakin_img_read == true)
			{				image_ptn_set_name_png(app, "set",57, sys04_ptn, 629, 20, 120);
				image_ptn_set_name_png(app, "set",58, sys05_ptn, 632, 21, 120);}
		if (app.scr_hensu[460] <= 0)
			char_font_set(app, 32);
		else
			char_font_set(app, USER_KEY_BUTTON_MAX);
				// This call sits outside the if/else above, so it runs whatever scr_hensu[460]
				// holds.
				gctrl_map_png_set(app, app.scr_hensu[460], app.scr_hensu[461]);}
ret_s = 1;}
	
		System.GC.Collect (); 
	System.GC.WaitForPendingFinalizers ();
	System.GC.Collect ();
	Resources.UnloadUnusedAssets ();
	
	// Any handled stage clears reset_cnt, so only consecutive misses count toward the limit of 10.
	if (ret_s == 0)
	{		app.reset_cnt++;
		if (app.reset_cnt >= 10)
		{			app.reset_cnt = 0;
			ret_s = 1;}}
	else
	{		app.reset_cnt = 0;}
	return ret_s;}
	/// <summary>
	/// Setting _selNum to -1 marks the next icade_config_ctrl call as the first frame, which then
	/// loads the cursor from the saved settings.
	/// </summary>
	void icade_config_init(GameLib app)
	{
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.selOption = 0;
		shared_data._selNum = -1;
		icade_active = true;
	}
	/// <summary>
	/// Runs once per frame. It turns cursor moves into saved option values, draws three option rows
	/// with their buttons, and leaves to gamPha 17 on the SOFT1 key.
	/// </summary>
	private void icade_config_ctrl(GameLib app)
	{
		shared_data.key_spr_not_draw = 0;
		__setColor(app, 0xffffff);
		if(japan) drawString_sub(app, "iCade 設定", screen_width/2, 24, 1);
		else drawString_sub(app, "iCade Setting", screen_width/2, 24, 1);
		
		int i, j, jmax, k;
		int x = 176;
		int y = 80;
		int w = 608;
		int h = 240;
		
		if (shared_data.menu_select_flg != 0)
		{			shared_data.menu_select_flg = 0;}
		
		int type, cw;
		// The saved option values start at sys_save[101], and selOpt is relative to this base.
		int off = 101;		// isSaveData index offset
		
		int sel_opt_num_init;
		
		sel_opt_num_init = 0;
		
		// オプション設定で起動時のみ、初期化する
		if (shared_data._selNum == -1)
		{
			shared_data._selNum = app.selOption;
			sel_opt_num_init = 1;
			
			check_dem_key_csr_pos_set(shared_data._selNum, -1);
		}
		
		// オプション設定で起動時以外、カーソル位置が移動したら選択チェック
		if (sel_opt_num_init == 0)
		{
			// sel_opt_num_init becomes 1 on the first frame and 2 when the cursor moved since the
			// previous frame.
			icade_opt_chk(icade_opt_idx_cnt, icade_opt_syssave_idx, icade_opt_typ_tbl);
			
			if (app.selOption != shared_data._selNum)
			{				sel_opt_num_init = 2;
				snd_req_sub(app, 23, 1);}}
		
		
		// The flat cursor number is split into group index, saved-option offset and choice within
		// the group.
		app.selOption = shared_data._selNum;
		
		// selectからsave（初期化にも使用する）
		selOpt_selOptNum_set(app, app.selOption, off, icade_opt_idx_cnt, icade_opt_syssave_idx);
		
		if (sel_opt_num_init != 0)
		{
			type = icade_opt_typ_tbl[app.selOptIdx];
			
			if (sel_opt_num_init == 1)
			{				switch (type)
				{
				case 0:
					// On the first frame, a type-0 row puts the cursor on the choice that is
					// already saved by adding the saved value to the flat index.
					app.selOption += app.sys_save[off + app.selOpt];
					break;
				case 1:
					break;
				}
				shared_data._selNum = app.selOption;
				selOpt_selOptNum_set(app, app.selOption, off, icade_opt_idx_cnt, icade_opt_syssave_idx);}
			else
			{				switch (type)
				{
				case 0:
					// After a cursor move, the choice under the cursor is written as the option
					// value and all of sys_save is saved at once.
					app.sys_save[off + app.selOpt] = (sbyte)app.selOptNum;
					break;
				case 1:
					break;
				}
				
				data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);}
			
			check_dem_key_csr_pos_set(shared_data._selNum, -1);}
		
		j = (0);
		jmax = (0);
		
		int x_offset = 208;
		int y_offset = 112;
		int dy = 60;
		
		for (i=0 ; i<3 ; i++)
		{			type = app.sys_save[icade_opt_syssave_idx[i]];
			
			// Color設定
			__setColor(app, 0xFCFF00);
			
			// 左枠 OPTION
			if (japan) drawString(icade_opt_str[i], x_offset, y_offset, -1, 1);
			else drawString(eng_icade_opt_str[i], x_offset, y_offset, -1, 1);

			for (k=0 ; k<icade_opt_idx_cnt[i] ; k++)
			{				int button_w, cw2;
				int push_ctrl;
				int fxx;
				
				button_w = 100;
				
				switch (icade_opt_typ_tbl[i])
				{				case 0:		// 枠
					x = x_offset + 300 + 128 * k;
					y = y_offset - 16;
					w = 100;
					h = 60;
					
					cw2 = x + w / 2;
					
					jmax = 11;
					
					// Check Font Color
					__setColor(app, 0xffffff);
					if (check_dim_key_csr_x == k && check_dim_key_csr_y == i)
					{						button_w = icade_col_par_get();
						__setColor(app, icade_fnt_col_get());}
					
					// Active or Disable
					push_ctrl = 0;
					// The gray color is set after the cursor color, so the label that does not
					// match the saved value is drawn gray even under the cursor.
					if (k == 0)
					{						if (type != 0)		// OFF ACTIVE
						{
							push_ctrl = 1;
							__setColor(app, 0x808080);}
						drawString_sub(app, "OFF", cw2, y_offset, 1);}
					else
					{						if (type == 0)		// ON ACTIVE
						{
							push_ctrl = 1;
							__setColor(app, 0x808080);}
						drawString_sub(app, "ON", cw2, y_offset, 1);}
					break;
					
				case 1:		// 枠
					x = x_offset + 300;
					y = y_offset - 16;
					w = 100 + 128;
					h = 60;
					
					cw2 = x + w / 2;
					jmax = 12;
					
					// Check Font Color
					__setColor(app, 0xffffff);
					if (check_dim_key_csr_x == k && check_dim_key_csr_y == i)
					{						__setColor(app, icade_fnt_col_get());}
					
					// Type-1 rows show one wide button naming the saved value, and only values 4
					// to 11 have a name, at table index value - 4.
					if (type >= 4 && type <= 4 + 7)
					{
						if (japan) drawString_sub(app, icade_opt_btn_str[type - 4], cw2, y_offset, 1);
						else drawString_sub(app, eng_icade_opt_btn_str[type - 4], cw2, y_offset, 1);}
					break;}
				
				// j counts buttons across all rows, so each button gets its own key id starting at
				// 14.
				sys_key_req_num_tag(j, jmax);
				sys_key_req(14 + j, x, y, w, h, 1, 1);
				j++;}
			
			y_offset += dy;}
			menu_ckpt_item_draw(app, 0, 8, 18, 2, 0, 8);
// Leaving sets icade_active from the first option, sys_save[101].
if (((app.joyTrg & _KEY_DIR_SOFT1) !=0))
		{			snd_req_sub(app, 24, 1);
			app.selOption = app.selOpt = 0;
			app.gamPha = 17;
			if (app.sys_save[off] != 0)
			{				icade_active = true;}
			else
			{				icade_active = false;}}}

	/// <summary>
	/// Walks the group sizes until selOption falls inside a group. With counts {2,1,1} and
	/// selOption 2, group 1 is chosen and selOptNum is 0. selOption must be below the total of all
	/// counts, or the walk runs past the table end.
	/// </summary>
	void selOpt_selOptNum_set(GameLib app, int selOption, int bseidx, sbyte[] idx_cnt_tbl, sbyte[] syssave_idx_tbl)
	{
		int i = 0;
		int num_max_sum;
		int num_max;
		int syssv_idx;
		
		num_max_sum = num_max = 0;
		while (true)
		{			num_max = idx_cnt_tbl[i];
			if (selOption < num_max_sum + num_max)
				break;
			
			num_max_sum += num_max;
			i++;}
		
		syssv_idx = syssave_idx_tbl[i];
		app.selOptIdx = i;
		app.selOpt = syssv_idx - bseidx;
		app.selOptNum = selOption - num_max_sum;
	}
	/// <summary>
	/// Stores UTC now for ueki slot ueki_idx across six parallel arrays of six slots each: year,
	/// month, day, hour, minute and second.
	/// </summary>
	void set_ueki_time(GameLib app, int ueki_idx)
	{DateTime t;	t = DateTime.UtcNow;
	app.scr_hensu[3714 + ueki_idx] = (short)t.Year;
	app.scr_hensu[3720 + ueki_idx] = (short)t.Month;
	app.scr_hensu[3726 + ueki_idx] = (short)t.Day;
	app.scr_hensu[3732 + ueki_idx] = (short)t.Hour;
	app.scr_hensu[3738 + ueki_idx] = (short)t.Minute;
	app.scr_hensu[3744 + ueki_idx] = (short)t.Second;}
	/// <summary>
	/// Moves the stored start time back one day, so ueki_time_get sees at least a day elapsed and
	/// returns 0 for that slot.
	/// </summary>
	void use_seichouzai(GameLib app, int ueki_idx)
	{DateTime t;	t = new DateTime(
		app.scr_hensu[3714 + ueki_idx],
		app.scr_hensu[3720 + ueki_idx],
		app.scr_hensu[3726 + ueki_idx],
		app.scr_hensu[3732 + ueki_idx],
		app.scr_hensu[3738 + ueki_idx],
		app.scr_hensu[3744 + ueki_idx]
		);
	t = t.AddDays(-1);
	app.scr_hensu[3714 + ueki_idx] = (short)t.Year;
	app.scr_hensu[3720 + ueki_idx] = (short)t.Month;
	app.scr_hensu[3726 + ueki_idx] = (short)t.Day;
	app.scr_hensu[3732 + ueki_idx] = (short)t.Hour;
	app.scr_hensu[3738 + ueki_idx] = (short)t.Minute;
	app.scr_hensu[3744 + ueki_idx] = (short)t.Second;}
	public void ueki_time_reset_chk(GameLib app)
	{
		int i;
		DateTime now_time;
		DateTime ueki_time;
		TimeSpan time;
		now_time = DateTime.UtcNow;
		// Only plots in state 1 with a stage of at least 25 are checked. A start time in
		// the future is reset to now.
		for (i=0 ; i<6 ; i++)
		{			if (app.scr_hensu[3690 + i] == 1 &&
				app.scr_hensu[3696 + i] >= 25)
			{				ueki_time = new DateTime(
					app.scr_hensu[3714 + i],
					app.scr_hensu[3720 + i],
					app.scr_hensu[3726 + i],
					app.scr_hensu[3732 + i],
					app.scr_hensu[3738 + i],
					app.scr_hensu[3744 + i]
					);
				time = now_time - ueki_time;
				// 未来なら初期化
				if (time.TotalSeconds < 0)
				{					set_ueki_time(app, i);}}}}
	/// <summary>
	/// Mode 0 returns whole hours left, mode 1 the minutes part and mode 2 the seconds part. State
	/// 3 uses 3 hours, and other states use ueki_syuukaku_time[stage - 25] hours. For example, 6
	/// hours with 90 minutes elapsed gives 4, 30 and 0. Elapsed time of a day or more, or a
	/// negative result, gives 0.
	/// </summary>
	int ueki_time_get(GameLib app, int ueki_idx, int mode)
	{int time_n;
	DateTime now_time;
	DateTime ueki_time;
	TimeSpan time;
		time_n = 0;
	ueki_time = new DateTime(
		app.scr_hensu[3714 + ueki_idx],
		app.scr_hensu[3720 + ueki_idx],
		app.scr_hensu[3726 + ueki_idx],
		app.scr_hensu[3732 + ueki_idx],
		app.scr_hensu[3738 + ueki_idx],
		app.scr_hensu[3744 + ueki_idx]
		);
	now_time = DateTime.UtcNow;
	time = now_time - ueki_time;
	if (time.TotalDays >= 1)
	{		time_n = 0;}
	else if (mode == 0)
	{
		if (app.scr_hensu[3690 + ueki_idx] == 3)
			time_n = (int)(3 - time.TotalHours);
		else
			time_n = (int)(ueki_syuukaku_time[app.scr_hensu[3696 + ueki_idx] - 25] - time.TotalHours);
		if (time_n < 0)
			time_n = 0;}
	else if (mode == 1)
	{		if (app.scr_hensu[3690 + ueki_idx] == 3)
			time_n = (int)(180 - time.TotalMinutes) % 60;
		else
			time_n = (int)(ueki_syuukaku_time[app.scr_hensu[3696 + ueki_idx] - 25] * 60 - time.TotalMinutes) % 60;
		if (time_n < 0)
			time_n = 0;}
	else if (mode == 2)
	{		if (app.scr_hensu[3690 + ueki_idx] == 3)
			time_n = (int)(10800 - time.TotalSeconds) % 60;
		else
			time_n = (int)(ueki_syuukaku_time[app.scr_hensu[3696 + ueki_idx] - 25] * 3600 - time.TotalSeconds) % 60;
		if (time_n < 0)
			time_n = 0;}
	return time_n;}

	/// <summary>
	/// Writes UTC year through minute into sys_save at offsets 90 to 98, two bytes each, then saves
	/// all of sys_save.
	/// </summary>
	void syuukaku_time_keep(GameLib app)
	{
		bdat_set(app, app.sys_save, 90, (short)(DateTime.UtcNow.Year & 0xffff), 2);
		bdat_set(app, app.sys_save, 92, (short)(DateTime.UtcNow.Month & 0xffff), 2);
		bdat_set(app, app.sys_save, 94, (short)(DateTime.UtcNow.Day & 0xffff), 2);
		bdat_set(app, app.sys_save, 96, (short)(DateTime.UtcNow.Hour & 0xffff), 2);
		bdat_set(app, app.sys_save, 98, (short)(DateTime.UtcNow.Minute & 0xffff), 2);
		
		
		data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
	}

	void syuukaku_time_err_chk(GameLib app)
	{
		DateTime now_time;
		DateTime ueki_time;
		TimeSpan time;

		// A stored year of 0 means no harvest time was ever kept, so there is nothing to check.
		if (bdat_get(app, app.sys_save, 90, 2) == 0)
		{
			return;
		}
		ueki_time = new DateTime(
			bdat_get(app, app.sys_save, 90, 2),
			bdat_get(app, app.sys_save, 92, 2),
			bdat_get(app, app.sys_save, 94, 2),
			bdat_get(app, app.sys_save, 96, 2),
			bdat_get(app, app.sys_save, 98, 2),
			0
			);
		now_time = DateTime.UtcNow;
		time = now_time - ueki_time;
		// A stored time more than one hour ahead of now is reported as analytics event 80 and
		// replaced with the current time.
		if (time.TotalHours < -1)
		{
			// 未来なら初期化
			analytics_send_idx(app, 80, 1);
			syuukaku_time_keep(app);
		}
	}

	/// <summary>
	/// Returns floor(log2(dat)) by halving, and 0 for any dat of 1 or less. For example, 10 becomes
	/// 5, 2 and 1, giving 3.
	/// </summary>
	int math_log(int dat)
	{
		int i;
		i = 0;
		while (dat > 1)
		{
			dat = dat / 2;
			i++;
		}
		return i;
	}

	void menu_bk_efe_stop(GameLib app)
	{
		if (app.menu_bk_efe_obj != null && app.menu_bk_efe_obj.active == true)
		{
			ParticleSystem efe = app.menu_bk_efe_obj.GetComponent<ParticleSystem> ();
			efe.Stop();
			app.menu_bk_efe_obj.active = false;
		}
	}

	void daily_stamp_add(GameLib app)
	{
		app.sys_save[193]++;
		// The count is capped at 99, which keeps the sbyte below its limit of 127.
		if (app.sys_save[193] >= 99)
			app.sys_save[193] = 99;
		item_dat_set2(app, 361, app.sys_save[193]);
	}
	void push_btn_mode_init(GameLib app)
	{
		int i;
		for (i=0 ; i<5 ; i++)
		{			app.push_button_mode[i] = false;}}

			/// <summary>
			/// Per-row iCade tables: the row kind, the button count per row and the sys_save index
			/// of each row's value.
			/// </summary>
			sbyte[] icade_opt_typ_tbl;
		sbyte[] icade_opt_idx_cnt;
		sbyte[] icade_opt_syssave_idx;
			// マップ番号ごとの場所の数 (map_ptn_file_tbl の行): マップ 0 ワールドマップが行 0, マップ 2 草原が行 1, マップ 9 はじまりの町が行 2
			sbyte[] map_pla_cnt_tbl = { 1, 0, 1, 0, 0, 0, 0, 0, 0, 1 };
			
			// ワープファイル (種類 4) の 11 バイトを map_worp の同じ位置へ
			short[] worp_data_get_tbl = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
			// 画像・属性の読み替え (map<<2|pla, map_atr_file_table の行) 読み替え無し
			short[][] map_file_chg_tbl = { new short[]{ -1, -1 } };
			
		/// <summary>
		/// Hours per stage, indexed by stage - 25.
		/// </summary>
		int[] ueki_syuukaku_time;
		
			/// <summary>
			/// Resets the download counters; call it before file_down_set, which resets neither
			/// data_download_idx nor data_download_retry_cnt.
			/// </summary>
			void file_down_init(GameLib app)
		{
			data_download_idx = 0;
			data_download_max = 0;
			data_download_retry_cnt = 0;
			data_download_progress = 0;
			data_download_progress_add = 0;
			data_download_progress_time_out = 0;
			data_download_progress_keep = 0.0f;
			data_download_hash_chk_flg = 0;
			final_gage_len = 0;
		}

		/// <summary>
		/// Prepares a single-file download and sets coroutine_make_flg to 5 to request the
		/// transfer. The caller then polls file_down_get_state.
		/// </summary>
		void file_down_set(GameLib app, string file_name)
		{
			data_download_max = 1;
			coroutine_make_flg = 5;
			data_download_end_flg = 0;
			data_download_progress_add = 0;
			data_download_progress_time_out = 0;
			data_download_progress_keep = 0.0f;
			app.download_file_name = file_name;
			app.download_text = null;
		}
		
		// 0  : not set
		// 1  : in progress
		// 2  : end
		// -1 : error
		int file_down_get_state(GameLib app)
		{int ret_s;	ret_s = 0;
			if (data_download_max > 0)
			{
				ret_s = 1;
				// A data_download_end_flg of 1 is success. Any other nonzero value is a failure,
				// which is retried.
				if (data_download_end_flg != 0)
				{
					data_download_progress_add = 0;
					data_download_progress_time_out = 0;
					data_download_progress_keep = 0.0f;
					if (data_download_end_flg == 1)
					{
						data_download_retry_cnt = 0;
						data_download_progress += 100;
						data_download_idx++;
						if (data_download_idx >= data_download_max)
						{
							ret_s = 2;
						}
						else
						{
							coroutine_make_flg = 5;	// regist next file
						}
						data_download_end_flg = 0;
					}
					else
					{
						// Blocks the calling thread for one second before a retry. The fourth
						// failure in a row returns -1.
						System.Threading.Thread.Sleep(1000);
						data_download_retry_cnt++;
						if (data_download_retry_cnt > 3)
						{
							ret_s = -1;
						}
						else
						{
							coroutine_make_flg = 5;	// regist retry file
							data_download_end_flg = 0;
						}
					}
				}
			}
			return ret_s;
		}
		
		bool isCracked()
		{
			return false;
		}

	/// <summary>
	/// Draws one 60-pixel map tile from the atlas in all_img[50]. Tile idx sits at column idx %
	/// map_haba and row idx / map_haba; for example, map_haba 10 and idx 23 give source 180,120.
	/// </summary>
	void drawImageMap(GameLib app, int idx, int x, int y, int ofsx, int ofsy, int szx, int szy)
	{int src_x, src_y, map_szx;
	int count;
	int set_cnt,set_szx, set_szy;
	int set_ofsx, set_ofsy;
	int view_x_min;
	int view_y_min;
	int view_y_max;
	view_x_min = (-screen_ofx);
	view_y_min = (-screen_ofy);
	view_y_max = app.scr_put_dot_size_y;
	// When layer 1 is zoomed, or zoom_normal_flg is set, the culling bounds widen by half a screen
	// so tiles near the edges still draw.
	if (layer_zoom[1] != 1.00f || zoom_normal_flg != 0)
	{
		view_x_min = (-screen_ofx-screen_width/2);
		view_y_min = (-screen_ofy-screen_height/2);
		view_y_max = app.scr_put_dot_size_y + screen_height/2;
	}

	if (idx < 0 || x + szx < view_x_min || y + szy < view_y_min || y >= view_y_max)			
		return;

	src_x = src_y = 0;
	map_szx = app.map_haba;
	count = idx;
	set_cnt = 50;

	set_ofsx = src_x + count % map_szx * 60;
	set_ofsy = src_y + count / map_szx * 60;
	if (shared_data.all_img[set_cnt] != -1)
	{
		// The high bit of the handle is masked off for the texture number and set again for
		// spr_req_font_set.
		shared_data.map_write_texture = shared_data.all_img[set_cnt] & 0x7fff;
		spr_req_font_set(shared_data.map_write_texture | 0x8000);
			drawAtPointMapBuff_Write(shared_data.map_write_texture,x, y, set_ofsx+ofsx, set_ofsy+ofsy, szx,szy,1);
	}
}

	// 縮小版地図
	void drawImageMapSml(GameLib app, int idx, int x, int y, int ofsx, int ofsy, int szx, int szy)
	{int src_x, src_y, map_szx;
	int count;
	int set_cnt,set_szx, set_szy;
	int set_ofsx, set_ofsy;
		if (idx < 0 || x + szx < -screen_ofx || y + szy < -screen_ofy || y >= app.scr_put_dot_size_y)
			return;

	src_x = src_y = 0;
	map_szx = app.map_haba;
	count = idx;
	set_cnt = 50;

	set_ofsx = src_x + count % map_szx * 60;
	set_ofsy = src_y + count / map_szx * 60;

	shared_data.map_write_texture = shared_data.all_img[set_cnt] & 0x7fff;
	spr_req_font_set(shared_data.map_write_texture | 0x8000);
		// The tile is drawn at its source size divided by mini_map_zoom, for example 60 pixels at
		// zoom 2 become 30.
		drawAtPointMapBuff_WriteScale(shared_data.map_write_texture,x, y, set_ofsx+ofsx, set_ofsy+ofsy, szx,szy,szx/app.mini_map_zoom, szy/app.mini_map_zoom,1);
}

	void drawImageMapUP(GameLib app, int idx, int x, int y, int ofsx, int ofsy, int szx, int szy)
	{int src_x, src_y, map_szx;
	int count;
	int set_cnt,set_szx, set_szy;
	int set_ofsx, set_ofsy;
	int view_x_min;
	int view_y_min;
	int view_y_max;
	view_x_min = (-screen_ofx);
	view_y_min = (-screen_ofy);
	view_y_max = app.scr_put_dot_size_y;
	if (layer_zoom[1] != 1.00f || zoom_normal_flg != 0)
	{
		view_x_min = (-screen_ofx-screen_width/2);
		view_y_min = (-screen_ofy-screen_height/2);
		view_y_max = app.scr_put_dot_size_y + screen_height/2;
	}

	if (idx < 0 || x + szx < view_x_min || y + szy < view_y_min || y >= view_y_max) 
		return;

	src_x = src_y = 0;
	map_szx = app.map_haba;
	count = idx;
	set_cnt = 51;

	set_ofsx = src_x + count % map_szx * 60;
	set_ofsy = src_y + count / map_szx * 60;

	// Uses atlas slot 51 and culls like drawImageMap, but draws through SprReq at 100 percent
	// scale.
	SprReq(shared_data.all_img[set_cnt],x, y, set_ofsx+ofsx, set_ofsy+ofsy, szx,szy,0, 0, 100, 100, 0, y, 0);

}
	
		void draw_ptn_zoom(GameLib app, int ptn,int x,int y,int zoom)
	{		draw_ptn_sub(app, ptn,x,y, app.all_idx[ptn], zoom);}
	
		void draw_ptn_sub(GameLib app, int ptn,int x,int y, int img, int zoom)
	{int sx,sy,sw,sh, address;
	if (shared_data.all_img[img] == -1)
		return;
	address = ptn * 4;
	// Pattern rectangles are four values per pattern, and zoom is a percentage; at 200 each value
	// is halved.
	sx = app.all_ptn[address + 0] / (zoom / 100);
	sy = app.all_ptn[address + 1] / (zoom / 100);
	sw = app.all_ptn[address + 2] / (zoom / 100);
	sh = app.all_ptn[address + 3] / (zoom / 100);
	SprReq(shared_data.all_img[img],x,y,sx,sy,sw,sh,0,0,zoom,zoom,0,-1, 0);}
	
		int get_chr_ptn_width(GameLib app, int pat)
	{int i, chr_haba;
	i = pat * 4;
	// The low byte of the stored value is doubled, so 0x30 gives 96. get_chr_ptn_height reads the
	// fourth value the same way.
	chr_haba = (chr_ptn[i + 2] & 0x00ff) * 2;
	return chr_haba;}
	
	int get_chr_ptn_height(GameLib app, int pat)
	{int i, chr_haba;
	i = pat * 4;
	chr_haba = (chr_ptn[i + 3] & 0x00ff) * 2;
	return chr_haba;}
	/// <summary>
	/// The flat index adds up the place counts of earlier maps, at most 32 of them, then
	/// adds pla_no.
	/// </summary>
	int gctrl_map_idx_get(GameLib app, int map_no,int pla_no)
	{
		int i;
		int tbl_idx;
				tbl_idx = 0;
				// With map_pla_cnt_tbl as set, map 9 place 0 gives 1 + 0 + 1 = 2, which is row 2.
				for (i=0 ; i<map_no && i<32 ; i++)
				{
					tbl_idx += map_pla_cnt_tbl[i];
				}
				tbl_idx += pla_no;
				return tbl_idx;
	}
	
	void gctrl_map_stop_get(GameLib app, int map_no, int pla_no)
	{int res;
	int tbl_idx;
	int i,j;
		int dat_idx;
				tbl_idx = gctrl_map_idx_get(app, map_no,pla_no);
				
				// The scroll-stop data has a count byte followed by four two-byte values per stop.
				// Each value is multiplied by 60 to match the pixel scale of map_size * 60.
				res = map_data_read(app, 3, tbl_idx, app.any_buff);
				app.map_stop_no = (sbyte)pla_no;
				app.scr_stop_cnt = 0;
				if (res > 0)
				{
					app.scr_stop_cnt = app.any_buff[0];
					if (app.scr_stop_cnt <= 50)
					{
						dat_idx = 1;
												for (i=0 ; i<app.scr_stop_cnt ; i++)
						{
							for (j=0 ; j<4 ; j++)
							{
								app.scr_stop[i][j] = (short)bdat_get(app, app.any_buff, dat_idx, 2);
								app.scr_stop[i][j] = (short)(app.scr_stop[i][j] * 60);
								dat_idx += 2;
							}
						}
					}
				}
					// -1 leaves the choice of the active stop to gctrl_map_stop_set.
					app.scr_stop_idx = -1;
	}
	
		void gctrl_map_stop_set(GameLib app, short x, short y)
	{int i,j;
		app.scr_stop_idx = 0;
		// The first stop whose half-open rectangle holds x,y sets the scroll bounds. With a stop
		// of 0,0,600,480, x = 599 is inside and x = 600 is not.
		for (i=0 ; i<app.scr_stop_cnt ; i++)
		{				if (x >= app.scr_stop[i][0] && x < app.scr_stop[i][2] &&
				y >= app.scr_stop[i][1] && y < app.scr_stop[i][3])
			{				app.scr_stop_idx = i;
				app.scr_min_x = app.scr_stop[i][0];
				app.scr_min_y = app.scr_stop[i][1];
				app.scr_max_x = app.scr_stop[i][2];
				app.scr_max_y = app.scr_stop[i][3];
				break;}
			continue;}
		// With no matching stop, the bounds cover the whole map and scr_stop_idx remains 0.
		if (i >= app.scr_stop_cnt)
		{
			app.scr_min_x = app.scr_min_y = 0;
			app.scr_max_x = (short)(app.map_size_x * 60);
			app.scr_max_y = (short)(app.map_size_y * 60);
		}
	}
	
		void gctrl_map_worp_get(GameLib app, int map_no, int pla_no)
	{int res;
	int tbl_idx;
	int i,j;
		int dat_idx;
		int worp_idx;
				tbl_idx = gctrl_map_idx_get(app, map_no,pla_no);

				// The warp data has a count byte followed by 11-byte records, at most 102 of them.
				// worp_data_get_tbl maps each byte to its map_worp field, and a negative entry
				// skips that byte.
				res = map_data_read(app, 4, tbl_idx, app.any_buff);
				app.map_worp_make_flg = 0;
					app.map_worp_cnt = 0;
					if (res > 0)
					{
						app.map_worp_cnt = app.any_buff[0];
						if (app.map_worp_cnt <= 102)
						{
							dat_idx = 1;
							for (i=0 ; i<app.map_worp_cnt ; i++)
							{
								for (j=0 ; j<11 ; j++)
								{
									worp_idx = worp_data_get_tbl[j];
									if (worp_idx >= 0)
									{
										app.map_worp[i][worp_idx] = app.any_buff[dat_idx];
										worp_idx++;
									}
									dat_idx++;
								}
							}
						}
					}
	}
	
		void gctrl_map_height_get(GameLib app, int map_no, int pla_no)
	{int i,j,k,res;
	int tbl_idx;
		res = k = 0;
		int h;
		int h1,x = 0,y = 0;
			h = 0;
				// The read is tried up to 50 times. If every try fails, x and y stay
				// 0 and no heights are written.
				while (res == 0 && k < 50)
				{
					tbl_idx = gctrl_map_idx_get(app, map_no,pla_no);
					res = map_data_read(app, 7, tbl_idx, app.any_buff);
					if (res > 0)
					{
						x = (short)(app.any_buff[0] & 0x00ff);
						y = (short)(app.any_buff[1] & 0x00ff);
					}
					else
					{
						k++;
					}
				}
				h = 0;
				int idx = 2;
					
					int cnt = 0;
					// Heights are 4 bits each, two per byte with the high nibble first, and x
					// varies fastest. cnt runs on across rows, so with an odd width one byte spans
					// two rows. A nibble of 0 becomes 14, so byte 0x05 gives 14 and 5.
					for (j=0 ; j<y ; j++)
					{
						for (i=0 ; i<x ; i++)
						{
							if ((cnt & 1) == 0)
							{
								h = app.any_buff[idx++] & 0x00ff;
								h1 = h >> 4;
							}
							else
							{
								h1 = h & 15;
							}
							cnt++;
							if (h1 == 0) h1 = 14;
							app.map_dat_height[i][j] = (sbyte)h1;
						}
					}
	}
	
		void gctrl_map_ptn_tbl_get(GameLib app, int map_no, int pla_no)
	{int i,j,k,res;
	int d_adr;
	int off;
	int tbl_idx;
		res = k = off = 0;
			while (res == 0 && k < 50)
			{
				tbl_idx = gctrl_map_idx_get(app, map_no,pla_no);

				res = map_data_read(app, 0,tbl_idx,app.any_buff);
				if (res > 0)
				{
					// Width is read from byte 0 and height from byte 2, and the tiles start at
					// byte 4.
					app.map_size_x = (short)(app.any_buff[0] & 0x00ff);
					app.map_size_y = (short)(app.any_buff[2] & 0x00ff);
				}
				else
				{
					k++;
				}
			}
			d_adr = 4;
			
			for (j=0 ; j<app.map_size_y ; j++)
			{
				for (i=0 ; i<app.map_size_x ; i++)
				{
					// Each tile is a little-endian 16-bit number. Bytes 0x2C 0x01 give 300, which
					// is then translated through chgWlk[300].
					app.map_data_put[i][j] = (app.any_buff[d_adr + 1] & 0xff) << 8 | (app.any_buff[d_adr + 0] & 0xff);
					
															if (app.map_data_put[i][j] == 0xffff)
					{
						app.map_data[i][j] = app.chgWlk[1499];	// HOLL
					}
					else
					{
						// A number of 1500 or more is logged and leaves that map_data cell
						// unchanged.
						if (app.map_data_put[i][j] >= 1500)
						{
							Debug.LogError("Basic MAP Parts err =" + i + " " + j + " " + app.map_data_put[i][j]);
						}
						else
						{
							app.map_data[i][j] = app.chgWlk[app.map_data_put[i][j]];
						}
					}
					d_adr += 2;
				}
			}
	}
	
		int map_file_tbl_idx_get(GameLib app, int map_no, int pla_no)
		{int read_tbl_idx;
				int i;
				int chg_key;
				read_tbl_idx = map_no;
				// pla_no takes the low two bits of the key, so map 9 place 1 gives 37. The key is
				// unique only for pla_no 0 to 3. The loop stops at the -1 entry, so with the
				// current table map_no is returned.
				chg_key = map_no << 2 | pla_no;
				for (i=0 ; map_file_chg_tbl[i][0] != -1 ; i++)
				{
					if (chg_key == map_file_chg_tbl[i][0])
					{
						read_tbl_idx = map_file_chg_tbl[i][1];
						break;
					}
				}
				return read_tbl_idx;
		}
					
}
