/*
 * Turns stick, pad-button and on-screen-button input into the joy bit masks on gameLibWork, and
 * moves a cursor over a grid of on-screen buttons. Each frame icade_key_ctrl rebuilds
 * check_key_dim_tbl from the active rows of sys_button_key through check_dim_key_get and
 * chk_dim_near_idx. It then calls dim_key_move_ctrl, which reads input, applies selection and
 * release, merges held and newly pressed bits into joy, joyAdd, joyTrg, joyAddTrg and joyNowTrg,
 * and moves the cursor through dim_key_csr_move. dim_key_flg and tag_typ_flg come from
 * sys_key_req_num_tag and are cleared at the end of every dim_key_move_ctrl call, so they have to
 * be requested again before each frame. The sys_save slots 102 to 108 decide which icade_joy_tbl
 * row each pad button reads, and the icase_joy_act functions limit some rows to frames where an
 * action was requested.
 */
using UnityEngine;

// gameSystem
public partial class gameSystem {
    //逐次的に呼び出す
    // ※ここから本処理(OnGUIではだめ)
    void dim_key_move_ctrl()
    {
        int i;
        int k;
        long moveRetGpad;
        long reset_gpad_key2 = 0;
        long now_gpad_key = 0;
        long now_gpad_key_mask = 0;
        long now_gpad_key2 = 0;
        int s_button_key_down = 0;
        bool bMenuOn = false;
        GameLib objCls = this.gameLibWork;

        // menu_ok_wait is set to 2 when a back or menu event fires. Because it is decremented here
        // first, the following frame still sees 1 and drops those events, so one press cannot fire
        // them on two frames in a row.
        if( menu_ok_wait > 0 ){
            menu_ok_wait--;
        }
        if(sys_key_clr_time > 0)
        {
            // この間にキー入力はクリア
            sys_key_clr_time--;
        }
        l_code_escape_on = false;
        code_escape_on = false;
        code_menu_on = false;
        int dim_key_flg_tmp = 0;
        // Last frame's directions are kept so that only newly pressed directions count as triggers
        // further down.
        real_ana_key_old = real_ana_key;
        real_ana_key = 0;
        // dim_key_flg is cleared at the end of this method, so this frame's requested value is
        // kept here for the selection branch.
        dim_key_flg_tmp = dim_key_flg;

        int  psl_input_btn_key = 0;
 
        trb_button_ret = 0;
        map_trb_button_ret = 0;

        icade_opt_chg_btn = -1;
        icade_page_over = 0;

        icade_joy_mem = 0;

        int game_pad_on = 0;
        int use_objLib_move = 0;
        // While kakin_save_flg is nonzero the stick is not read, so analogx and analogy stay 0 and
        // only the pad buttons can give directions.
        if (objCls.kakin_save_flg != 0)
        {
            // 課金ダイアログ表示
            use_objLib_move = 1;
        }
        
        int work_tmp = 0;     
        int x2;
        int y2;
        int y_chk;
        int x_chk;
       
        x_chk = x2 = work_tmp;
        y_chk = y2 = work_tmp;

        float analogx = 0.0f;
        float analogy = 0.0f;
        if ( use_objLib_move == 0 ){
            if( analogx == 0.0 && analogy == 0.0){
                // Stick readings are scaled by 1000. y2 holds the x reading and x2 the y reading,
                // as the code assigns them. If both magnitudes are under 100 the stick counts as
                // centred: readings 0.05 and -0.08 become 50 and -80, and no direction is
                // produced.
                analogx = this.get_ana_key_x() * 1000;
                analogy = this.get_ana_key_y() * 1000;

                // While not_game_pad_time is positive the stick is ignored.
                if (not_game_pad_time > 0) {
                    analogx = 0;
                    analogy = 0;
                }
                y_chk = y2 = (int)analogx;
                x_chk = x2 = (int)analogy;
                if (y_chk < 0) {
                    y_chk *= -1;
                }
                if (x_chk < 0) {
                    x_chk *= -1;
                }
                if (y_chk < 100 && x_chk < 100) {
                    analogx = analogy = 0.0f;
                }

            }
        }

        if (analogx != 0.0f || analogy != 0.0f)
        {
            //スティックの傾きを方向キーの入力に変換
               int aa_ang;
               if (y_chk >= 100 || x_chk >= 100)
               {
                    game_pad_on = 1;
                    // Each reading is offset by 1000 and divided by 10, so a reading of 0 becomes
                    // 100, the same as the reference point passed first. The result is used as an
                    // angle on a 4096-unit circle: it is mirrored, shifted by SYS_KEY_BUTTON_OFF
                    // and wrapped into 0 to 4095.
                    aa_ang = search_deg4096(100, 100, (y2 + 1000) / 10, (x2 + 1000) / 10);
                    aa_ang = 4096 - aa_ang;
                    aa_ang += SYS_KEY_BUTTON_OFF;
                    // Eight sectors cover the circle, alternating 607 and 417 units wide: 4*607 +
                    // 4*417 = 4096. The 607-unit sectors set one direction bit (64, 8, 128 or 1),
                    // and the 417-unit sectors set two of them (72 = 64|8, 136, 129, 65). Example:
                    // aa_ang 700 falls in 607 to 1023 and gives 72.
                    int baba_size = 417;
                    int naname_size = 607;
                    while (aa_ang < 0)
                        aa_ang += 4096;
                    while (aa_ang >= 4096)
                        aa_ang -= 4096;
                    if (aa_ang < naname_size)
                    {
                        real_ana_key |= 64;
                    }
                    else if (aa_ang < naname_size + baba_size)
                    {
                        real_ana_key |= 72;
                    }
                    else if (aa_ang < naname_size + baba_size + naname_size)
                    {
                        real_ana_key |= 8;
                    }
                    else if (aa_ang < naname_size + baba_size + naname_size + baba_size)
                    {
                        real_ana_key |= 136;
                    }
                    else if (aa_ang < naname_size + baba_size + naname_size + baba_size + naname_size)
                    {
                        real_ana_key |= 128;
                    }
                    else if (aa_ang < naname_size + baba_size + naname_size + baba_size + naname_size + baba_size)
                    {
                        real_ana_key |= 129;
                    }
                    else if (aa_ang < naname_size + baba_size + naname_size + baba_size + naname_size + baba_size + naname_size)
                    {
                        real_ana_key |= 1;
                    }
                    else
                    {
                        real_ana_key |= 65;
                    }
                }
            }
        // Pad buttons 0 to 3 are read only when the stick gave no direction, so stick and buttons
        // are never combined in one frame. They set the same bits as the stick sectors: 1, 8, 64
        // and 128.
        if (game_pad_on == 0)
        {
            if (Input_GetButton(0)  ||
                Input_GetButtonDown(0)) 
            {
                real_ana_key |= 1;
            }
            if (Input_GetButton(1) ||
                Input_GetButtonDown(1))
            {
                real_ana_key |= 8;
            }
            if (Input_GetButton(2) ||
                Input_GetButtonDown(2))
            {
                real_ana_key |= 64;
            }
            if (Input_GetButton(3) ||
                Input_GetButtonDown(3))
            {
                real_ana_key |= 128;
            }

            // STARTボタンが押されているか
            if (Input_GetButton(4))
            {
                s_button_key_down = 1;
            }
        }

        // ジャイロ方向キーの変化したボタンがあるか。
        real_ana_key_trg = real_ana_key & ~real_ana_key_old;

        chk_real_ana_key_trg = real_ana_key_trg;
        chk_real_ana_key = real_ana_key;
        chk_real_ana_key_old = real_ana_key_old;

        //オートモード用カウンター回復
        if (battle_auto_wait > 0) battle_auto_wait--;
        if (battle_auto_trg > 0) battle_auto_trg--;
        if (battle_semi_auto_trg > 0) battle_semi_auto_trg--;
        if (battle_waza_trg > 0) battle_waza_trg--;
        if (battle_auto_cancel > 0) battle_auto_cancel--;

        // Tag 12 (1 << 12 = 4096) with the cursor on a button whose KEY_DIR_SC_DN column equals
        // 12 records that button for option change. It then stops key handling until
        // the next selection.
        if ((tag_typ_flg & 4096) != 0 && sys_key_flg == 1 && icade_btn_num >= 4)
        {
            // check_key_dim_tbl is indexed [column][row] and holds a sys_button_key row index; -1
            // marks an empty cell.
            k = check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
            if (k != -1)
            {
                int key_data = (int)sys_button_key[k, KEY_DIR_SC_DN];
                if (key_data == 12)
                {
                    int key_num = (int)sys_button_key[k, KEY_DIR_SC_UP];
                    icade_opt_chg_num = key_num;
                    icade_opt_chg_btn = icade_btn_num;
                    sys_key_flg = 0;    // 次の選択まで処理しない。
                }
            }
        }
        // 選択されている項目のデータをセット
        if (sys_menu_csr_select == 1)
        {
            // A selection is handled once. The state moves to 2 so it does not repeat next frame,
            // key handling is switched off, and sys_key_clr_time keeps input cleared for two
            // frames.
            sys_key_clr_time = 2; // この間にキー入力はクリア
            sys_key_flg = 0;
            sys_menu_csr_select = 2;
            if (dim_key_flg_tmp != 0)
            {
                //--------------------
                // ダイアログ処理
                sys_menu_csr_select_idx = i = check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
                if (i != -1)
                {
                    // In dialog mode the button under the cursor is pressed by hit-testing its
                    // rectangle origin (columns 0 and 1) with action 1. Every button containing
                    // that point gets its joy and trigger bits. The index stays in
                    // sys_menu_csr_select_idx for the release path.
                    sys_key_chk((int)sys_button_key[i, 0], (int)sys_button_key[i, 1], 1);
                }
            }
            else
            {
                // Outside dialog mode, pad button icade_btn_num supplies the bits instead. Trigger
                // bits are added only once icade_btn_on_cnt is positive, but icade_joy_mem records
                // them either way.
                moveRetGpad = icade_joy_data_get(icade_btn_num);
                if (icade_btn_on_cnt > 0)
                {
                    gameLibWork.joyTrg |= moveRetGpad;
                    gameLibWork.joyNowTrg |= moveRetGpad;
                }
                icade_joy_mem |= moveRetGpad;
            }
            // Pending cursor deltas are dropped so the selection frame does not also move the
            // cursor.
            sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
        }
        else if (sys_menu_csr_select < 0)
        {
            // A negative sys_menu_csr_select is a release and returns to state 0. In dialog mode
            // with a stored index, sys_key_chk runs with action 2, which reruns sys_key_resize but
            // sets no bits, because only actions 1 and 3 produce output.
            sys_key_flg = 0;
            sys_menu_csr_select = 0;
            if (dim_key_flg_tmp != 0 && sys_menu_csr_select_idx != -1)
            {
                //--------------------
                // ダイアログ処理
                sys_key_chk((int)sys_button_key[sys_menu_csr_select_idx, 0], (int)sys_button_key[sys_menu_csr_select_idx, 1], 2);
            }
            sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
        }
        
        reset_gpad_key = 0;
        old_gpad_key = new_gpad_key;
        ios_save_scut_flg = 0;
        ios_btag_scut_flg = 0;

        // now_gpad_key_mask is the current mask without the four direction bits (1|8|64|128 =
        // 201). It becomes new_gpad_key, so old_gpad_key holds last frame's non-direction bits.
        global_joy = now_gpad_key_mask = now_gpad_key;
        now_gpad_key_mask &= ~201L;
        // ((old & now) ^ -1) & now equals now & ~old: the bits that are set now but were not set
        // last frame.
        global_trg = reset_gpad_key2 = ((old_gpad_key & now_gpad_key) ^ (long)-1) & now_gpad_key;
        // & binds tighter than ^, so this is ~(old & ~mask). The result has zeros exactly at bits
        // that were held last frame and are gone now, and ANDing it into joy and joyAdd below
        // clears released buttons.
        reset_gpad_key = old_gpad_key & (now_gpad_key_mask ^ (long)-1) ^ (long)-1;
        new_gpad_key = now_gpad_key_mask;

        // Nothing in this block runs while the select bit is in the current mask.
        if ((now_gpad_key & _KEY_DIR_SELECT) == 0)
        {
            if (bMenuOn || l_code_escape_on || reset_gpad_key2 != 0 || sys_key_flg == 1)
            {
                // Resetting the timer lets the cursor-move block below act on this frame without
                // waiting for the hold-repeat delay.
                sys_move_key_timer      = 0;
                if (sys_key_flg == 1)
                {
                    sys_key_flg = 2;    // キー操作有効化
                }
                now_gpad_key2 = icade_joy_data_get(icade_btn_num) | reset_gpad_key2;
                // Tag bits 13 to 16 (8192, 16384, 32768, 65536, set as 1 << tag) each hold back
                // one direction bit (64, 128, 8, 1). dim_key_csr_move emits these same bits only
                // when the cursor wraps past an edge, so with these tags set the directions reach
                // the output only as page turns.
                if ((tag_typ_flg & 8192) != 0)
                {
                    now_gpad_key2 &= ~64L;
                }
                if ((tag_typ_flg & 16384) != 0)
                {
                    now_gpad_key2 &= ~128L;
                }
                if ((tag_typ_flg & 32768) != 0)
                {
                    now_gpad_key2 &= ~8L;
                }
                if ((tag_typ_flg & 65536) != 0)
                {
                    now_gpad_key2 &= ~1L;
                }
                gameLibWork.joyTrg |= now_gpad_key2;
                gameLibWork.joyAddTrg |= now_gpad_key2;
                gameLibWork.joyNowTrg |= now_gpad_key2;
                icade_joy_mem |= now_gpad_key2;
                // This runs before the cursor move below consumes sys_menu_csr_add_x and
                // sys_menu_csr_add_y, because btntrg_tag_typ_set reads them.
                btntrg_tag_typ_set();

                // code_escape_on and code_menu_on were set as a side effect of the
                // icade_joy_data_get call at the start of this block, and the wait blanks them.
                if( menu_ok_wait > 0 ){
                    l_code_escape_on = code_escape_on = false;
                    bMenuOn = code_menu_on = false;
                }
                if (l_code_escape_on || code_escape_on)
                {
                    menu_ok_wait = 2;
                    onKeyEventBack(1);
                }
                if (bMenuOn || code_menu_on)
                { 
                    menu_ok_wait = 2;
                    onKeyEventMenu();
                }
            }
        }

        // A button number of 12 takes the all-buttons path (4095) in
        // icade_joy_data_get, so this reads every selected button at once.
        now_gpad_key2 = icade_joy_data_get(12);
        // The second icade_joy_data_get call resets the escape and menu flags again, which is why
        // they are used above before it. Here the tag-selected direction buttons and the held
        // non-direction bits are added, and the AND with reset_gpad_key then drops released bits.
        now_gpad_key2 |= dim_key_tag_dir_btn_get(1920);
        now_gpad_key2 |= now_gpad_key_mask;
        now_gpad_key2 &= reset_gpad_key;
        // -------------
        // ズームのトラッキングボール
        if (trb_button_ret != 0 || psl_input_btn_key != 0 || zoom_up_down_flg_old != 0)
        {
            now_gpad_key2 &= ~64L;
            now_gpad_key2 &= ~128L;
            now_gpad_key2 &= ~8L;
            now_gpad_key2 &= ~1L;
            reset_gpad_key |= DEF_KEY_MOVE;
        }
        // psl input keeps the suppression for two more frames and trackball input for one. A
        // trackball input does not restart a count that is already running.
        if (zoom_up_down_flg_old > 0) zoom_up_down_flg_old--;
        if (psl_input_btn_key != 0)
        {
            zoom_up_down_flg_old = 2;
        }
        else if (trb_button_ret != 0 && zoom_up_down_flg_old == 0)
        {
            zoom_up_down_flg_old = 1;
        }



        // -------------
        if ((tag_typ_flg & 8192) != 0)
        {
            now_gpad_key2 &= ~64L;
        }
        if ((tag_typ_flg & 16384) != 0)
        {
            now_gpad_key2 &= ~128L;
        }
        if ((tag_typ_flg & 32768) != 0)
        {
            now_gpad_key2 &= ~8L;
        }
        if ((tag_typ_flg & 65536) != 0)
        {
            now_gpad_key2 &= ~1L;
        }
        // Released bits are cleared first and held bits added afterwards, so a bit that is
        // released and pressed again in the same frame stays set.
        gameLibWork.joy &= reset_gpad_key;
        gameLibWork.joyAdd &= reset_gpad_key;
        gameLibWork.joy |= now_gpad_key2;
        gameLibWork.joyAdd |= now_gpad_key2;
        icade_joy_mem |= now_gpad_key2;
        if (sys_key_flg != 0)
        {
            // A timer of 0, just reset by a new press, moves the cursor at once. The timer rises
            // by one per frame at the end of this method, so the first repeat comes 8 frames
            // later. The timer then drops back to 4, giving a repeat every 4 frames that reuses
            // the deltas saved at the first move: moves at frames 0, 8, 12 and 16 while held.
            if (sys_move_key_timer == 0 || sys_move_key_timer >= 8)
            {
                // -- 押しっぱなしの移動は時間をずらす。
                if (sys_move_key_timer >= 8)
                {
                    sys_move_key_timer = 4;
                    sys_menu_csr_add_x = sys_menu_csr_add_x_old;
                    sys_menu_csr_add_y = sys_menu_csr_add_y_old;
                    btntrg_tag_typ_set();
                }
                else
                {
                    sys_menu_csr_add_x_old = sys_menu_csr_add_x;
                    sys_menu_csr_add_y_old = sys_menu_csr_add_y;
                }
                dim_key_csr_move(sys_menu_csr_add_x, sys_menu_csr_add_y);
                sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
            }
        }

        // -------------
        if (sys_key_flg == 3)
        {
            //今はキー処理をしない。
            sys_key_flg = 0;
        }
        if (sys_key_flg == 0)
        {
            //キー処理をしない
            if (sys_key_wait > 0)
            {
                sys_key_wait--;
            }
        }
        sys_move_key_timer++;
        // These flags last one frame, so sys_key_req_num_tag must set them again before the next
        // call. The sound permission and loop type return to their defaults here.
        dim_key_flg = 0;
        tag_typ_flg = 0;
        icade_cur_snd_ok = 1;
        icade_cur_loop_typ = 0;

        //----------------------
        icase_joy_act_clr();

        // 99999 is left out of the countdown, so once any bit has been produced this code keeps
        // the counter at 99999. Any other positive value drops by one per frame.
        if (icade_joy_mem != 0)
        {
            icade_btn_on_cnt = 99999;
        }
        else if (icade_btn_on_cnt > 0 && icade_btn_on_cnt != 99999)
        {
            icade_btn_on_cnt--;
        }

        //アナログスティックによるズーム（上下）入力の反映
        if (zoom_down_flg != 0 || zoom_up_flg != 0)
        {
            global_trg &= ~201L;
            global_joy &= ~201L;
            global_trg &= ~201L;
            gameLibWork.joy &= ~201L;
            gameLibWork.joyAdd &= ~201L;
            gameLibWork.joyTrg &= ~201L;
            gameLibWork.joyAddTrg &= ~201L;
            icade_joy_mem &= ~201L;
        }

        // joyPad carries the select bit on every frame the start button is held. joyCntPad pulses
        // on the first frame, then each time the per-frame countdown falls below 5, when 5 is
        // added back. Held from frame 0, it pulses at frames 0, 6, 11, 16 and so on.
        objCls.joyCntPad = objCls.joyPad = 0;
        if (objCls.joyCntPadCnt > 0) objCls.joyCntPadCnt--;
        if (s_button_key_down != 0)
        {
            if (objCls.joyCntPadCnt == 0)
            {
                objCls.joyCntPad = _KEY_DIR_SELECT;
                objCls.joyCntPadCnt = 10;
            }
            else if (objCls.joyCntPadCnt < 5)
            {
                objCls.joyCntPadCnt += 5;
                objCls.joyCntPad = _KEY_DIR_SELECT;
            }
            objCls.joyPad = _KEY_DIR_SELECT;
        }
        st_select_key = 0;
    }
    //
    void btntrg_tag_typ_set()
    {
        GameLib objCls = this.gameLibWork;

        // The pending cursor delta becomes a side: left 3, right 1, up 0, down 2. The x delta is
        // checked first, and ipos stays -1 when there is no delta.
        int ipos = -1;

        if (sys_menu_csr_add_x < 0)
        {
            ipos = 3;
        }
        else if (sys_menu_csr_add_x > 0)
        {
            ipos = 1;
        }
        else if (sys_menu_csr_add_y < 0)
        {
            ipos = 0;
        }
        else if (sys_menu_csr_add_y > 0)
        {
            ipos = 2;
        }
        // With tag 11 (2048) the side is stored in icade_btn_num_trg.
        if ((tag_typ_flg & 2048) != 0)
        {
            if (ipos == 3 ||
                ipos == 1 ||
                ipos == 0 ||
                ipos == 2)
            {
                icade_btn_num_trg = ipos;
            }
        }

        long work_menu_data;
        // Each side can press the button registered for it: up with flag 128 (tag 7), down with
        // SYS_KEY_BUTTON_OFF, left with SYS_KEY_BUTTON_MOVE_END, right with SYS_KEY_BUTTON_ON. The
        // bits go only to the trigger masks and icade_joy_mem, not to joy or joyAdd.
        if ((tag_typ_flg & 128) != 0 && ipos == 0)
        {
            work_menu_data = dim_key_tag_dir_btn_get(128);
            gameLibWork.joyTrg |= work_menu_data;
            gameLibWork.joyAddTrg |= work_menu_data;
            gameLibWork.joyNowTrg |= work_menu_data;
            icade_joy_mem |= work_menu_data;
        }
        else if ((tag_typ_flg & SYS_KEY_BUTTON_OFF) != 0 && ipos == 2)
        {
            work_menu_data = dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_OFF);
            gameLibWork.joyTrg |= work_menu_data;
            gameLibWork.joyAddTrg |= work_menu_data;
            gameLibWork.joyNowTrg |= work_menu_data;
            icade_joy_mem |= work_menu_data;
        }

        if ((tag_typ_flg & SYS_KEY_BUTTON_MOVE_END) != 0 && ipos == 3)
        {
            work_menu_data = dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_MOVE_END);
            gameLibWork.joyTrg |= work_menu_data;
            gameLibWork.joyAddTrg |= work_menu_data;
            gameLibWork.joyNowTrg |= work_menu_data;
            icade_joy_mem |= work_menu_data;
        }
        else if ((tag_typ_flg & SYS_KEY_BUTTON_ON) != 0 && ipos == 1)
        {
            work_menu_data = dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_ON);
            gameLibWork.joyTrg |= work_menu_data;
            gameLibWork.joyAddTrg |= work_menu_data;
            gameLibWork.joyNowTrg |= work_menu_data;
            icade_joy_mem |= work_menu_data;
        }

    }
    //
    void dim_key_csr_move(int addx, int addy)
    {
        // Nothing happens until the table has at least one row, or when both deltas are zero.
        if (check_key_dim_y > 0)
        {
            if (addx != 0 || addy != 0)
            {
                int old_csr_x, old_csr_y;
                old_csr_x = check_dim_key_csr_x;
                old_csr_y = check_dim_key_csr_y;
                check_dim_key_csr_x += addx;
                check_dim_key_csr_y += addy;
                // Vertical moves wrap: above the first row goes to the last row, and past the last
                // row goes back to row 0. Moving left from column 0 gives column 9 (table width
                // 10), and the loop below then walks left to the last filled cell in that row.
                while (check_dim_key_csr_y < 0)
                {
                    check_dim_key_csr_y += check_key_dim_y;
                }
                while (check_dim_key_csr_y >= check_key_dim_y)
                {
                    check_dim_key_csr_y = 0;
                }
                while (check_dim_key_csr_x < 0)
                {
                    check_dim_key_csr_x += 10;
                }
                int page_over_x = 0;
                int page_over_y = 0;
                // If the cursor lands on an empty cell, a right move wraps to column 0 and records
                // a right page-over. Otherwise (a left move, or any move while icade_cur_loop_typ
                // is 0) the column steps left until a filled cell and records a left page-over,
                // which also happens when moving vertically into a shorter row. Example: in a row
                // of three buttons, moving right from column 2 gives column 0 with page_over_x 1.
                while (
                    check_dim_key_csr_x >= 0 &&
                    check_dim_key_csr_y >= 0 &&
                    check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y] == -1)
                {
                    if (addx > 0)
                    {
                        check_dim_key_csr_x = 0;
                        page_over_x = 1;
                    }
                    else if (addx < 0 || icade_cur_loop_typ == 0)
                    {
                        check_dim_key_csr_x--;
                        page_over_x = -1;
                    }
                    if (icade_cur_loop_typ == 1)
                    {
                        if (addy > 0)
                        {
                            check_dim_key_csr_y = 0;
                            page_over_y = 1;
                        }
                        else if (addy < 0)
                        {
                            check_dim_key_csr_y--;
                            page_over_y = -1;
                        }

                    }
                }
                // The loop also stops when a coordinate goes negative, and these clamps bring it
                // back to 0.
                if (check_dim_key_csr_x < 0)
                {
                    check_dim_key_csr_x = 0;
                }
                if (check_dim_key_csr_y < 0)
                {
                    check_dim_key_csr_y = 0;
                }
                int move_se_flg = icade_cur_snd_ok;
                if (page_over_x != 0 || page_over_y != 0)
                {
                    GameLib objCls = this.gameLibWork;
                    //---------------------
                    // ページ送り
                    long work_page_data = 0;
                    // A page-over becomes a direction bit only if the matching tag (13 to 16) is
                    // set. In that case the move sound is suppressed and the landing cell is
                    // stored in icade_page_over_x and icade_page_over_y.
                    if (page_over_x > 0 && (tag_typ_flg & 8192) != 0)
                    {
                        work_page_data |= 64;
                    }
                    else if (page_over_x < 0 && (tag_typ_flg & 16384) != 0)
                    {
                        work_page_data |= 128;
                    }
                    if (page_over_y > 0 && (tag_typ_flg & 32768) != 0)
                    {
                        work_page_data |= 8;
                    }
                    else if (page_over_y < 0 && (tag_typ_flg & 65536) != 0)
                    {
                        work_page_data |= 1;
                    }
                    if (work_page_data != 0)
                    {
                        gameLibWork.joyTrg |= work_page_data;
                        gameLibWork.joyAddTrg |= work_page_data;
                        gameLibWork.joyNowTrg |= work_page_data;
                        icade_joy_mem |= work_page_data;
                        icade_page_over = 1;
                        icade_page_over_x = check_dim_key_csr_x;
                        icade_page_over_y = check_dim_key_csr_y;
                        move_se_flg = 0;
                    }
                }
                // The selection update and the sound happen only when the cell changed and
                // dim_key_flg was requested this frame. That flag is still set here because
                // dim_key_move_ctrl clears it only after calling this method.
                if (old_csr_x != check_dim_key_csr_x || old_csr_y != check_dim_key_csr_y)
                {
                    if (dim_key_flg != 0)
                    {
                        icade_csr_move_num_set(check_dim_key_csr_x, check_dim_key_csr_y, move_se_flg);
                    }
                }
            }
        }
    }

    void check_dim_key_get()
    {
 
        int i;
        int myx, myy, check_idx;
        int d_end;
 
        // chk_dim_near_idx returns buttons in ascending y*SYS_KEY_BUTTON_MOVE_END + x order of
        // their quarter-scaled origins. A new row starts whenever the next button's quarter-scaled
        // y is above the previous one, and each row is padded with -1 to 10 columns. Example:
        // origins (0,0), (40,0) and (0,40) give row 0 with two cells and row 1 with one, so x_max
        // is 2 and y_max is 2. Rows past check_key_dim_y keep old contents, but the cursor code
        // wraps within check_key_dim_y.
        d_end = 0;
        check_key_dim_min_idx = -1;
        check_key_dim_x = check_key_dim_y = 0;
        check_key_dim_x_max =  check_key_dim_y_max = 0;
        while (d_end == 0) {
            check_idx = chk_dim_near_idx(check_key_dim_min_idx);
            // The first button found only seeds check_key_dim_min_idx. Like every later button, it
            // is placed by the shared block below.
            if (check_key_dim_min_idx == -1 && check_idx != -1)
            {
                check_key_dim_sx = 0;
                check_key_dim_sy = 0;
                check_key_dim_min_idx = check_idx;
            }
            else if( check_idx != -1) {
                myx = (int)sys_button_key[check_idx, 0] / 4;
                myy = (int)sys_button_key[check_idx, 1] / 4;
                if( myy > check_key_dim_min_y )
                { 
                    for( i=check_key_dim_x; i<10; i++ ){
                        check_key_dim_tbl[i][check_key_dim_y] = -1;
                    }
                    check_key_dim_y++;
                    check_key_dim_y_max = check_key_dim_y;
                    if( check_key_dim_x_max < check_key_dim_x ){
                        check_key_dim_x_max = check_key_dim_x;
                    }
                    check_key_dim_x = 0;
                }
                check_key_dim_min_idx = check_idx;
            }
            else {
                d_end = 1;
            }
            if (d_end == 0 && check_key_dim_min_idx != -1 )
            {
                check_key_dim_tbl[check_key_dim_x][check_key_dim_y] = check_key_dim_min_idx;
                check_key_dim_min_x = (int)sys_button_key[check_key_dim_min_idx, 0] / 4;
                check_key_dim_min_y = (int)sys_button_key[check_key_dim_min_idx, 1] / 4;
                check_key_dim_x++;
            }
        }
        // The last row has no following button to close it, so it is closed here. With no buttons
        // at all, the table keeps zero rows.
        if( check_key_dim_x > 0 ){
            for (i = check_key_dim_x; i < 10; i++)
            {
                check_key_dim_tbl[i][check_key_dim_y] = -1;
            }
            check_key_dim_y++;
            check_key_dim_y_max = check_key_dim_y;
            if (check_key_dim_x_max < check_key_dim_x)
            {
                check_key_dim_x_max = check_key_dim_x;
            }
        }
        // check_dim_key_csr_num requests the cursor on the button with that number in column
        // KEY_DIR_SC_UP. A negative wait holds off until the table has cells, and a positive one
        // delays that many frames. At 0 the table is searched row by row, the cursor goes to (0,0)
        // if no button matches, and the request is cleared.
        if (check_dim_key_csr_num != -1)
        {
            if (check_dim_key_csr_num_chg_wait < 0 && check_key_dim_x_max > 0 && check_key_dim_y_max > 0)
            {
                check_dim_key_csr_num_chg_wait = 0;
            }
            if (check_dim_key_csr_num_chg_wait == 0)
            {
                if (check_key_dim_x_max > 0 && check_key_dim_y_max > 0)
                {
                    int csr_x, csr_y;
                    int find_num = 0;
                    csr_x = csr_y = 0;
                    for (myy = 0; myy < check_key_dim_y_max; myy++)
                    {
                        for (myx = 0; myx < check_key_dim_x_max; myx++)
                        {
                            // check_key_dim_min_idx is reused as scratch here; the next call
                            // resets it before rebuilding.
                            check_key_dim_min_idx = check_key_dim_tbl[myx][myy];
                            if (check_key_dim_min_idx != -1)
                            {
                                int key_num = (int)sys_button_key[check_key_dim_min_idx, KEY_DIR_SC_UP];
                                if (key_num == check_dim_key_csr_num)
                                {
                                    csr_x = myx;
                                    csr_y = myy;
                                    find_num = 1;
                                    break;
                                }
                            }
                        }
                        if (find_num != 0)
                        {
                            break;
                        }
                    }
                    check_dim_key_csr_x = csr_x;
                    check_dim_key_csr_y = csr_y;
                }
                else
                {
                    check_dim_key_csr_x = check_dim_key_csr_y = 0;
                }
                check_dim_key_csr_num = -1;
            }
            else if (check_dim_key_csr_num_chg_wait > 0)
            {
                check_dim_key_csr_num_chg_wait--;
            }
        }
    }

    int chk_dim_near_idx(
        int idx
    ) {
        // Returns the active button with the smallest key y/4 * SYS_KEY_BUTTON_MOVE_END + x/4 that
        // is strictly greater than the key of idx. An idx of -1 is compared as -1 itself. Only
        // rows whose column 11 is 10 or 14 to 44 take part. Among equal keys the lowest index
        // wins, and because the comparison is strict, a later button sharing that quarter-scaled
        // cell is never returned. -1 means no larger key exists, which ends the table build.
        int i, ret_idx;
        int minval = 9999999;
        int my_min_x, my_min_y;
        ret_idx = my_min_x = my_min_y = 0;
        ret_idx = -1;
        if (idx != -1)
        {
            my_min_x = (int)sys_button_key[idx, 0] / 4;
            my_min_y = (int)sys_button_key[idx, 1] / 4;
            idx = my_min_y * SYS_KEY_BUTTON_MOVE_END + my_min_x;
        }

        for (i = 0; i < KEY_ALL_WORK_IDX; i++)
        {
            if (sys_button_key[i, KEY_DIR_SC_UP] != -1)
            {
                int key_type = (int)sys_button_key[i, 11];
                switch (key_type)
                {
                    case 10:
                    case 14:
                    case 15:
                    case 16:
                    case 17:
                    case 18:
                    case 19:
                    case 20:
                    case 21:
                    case 22:
                    case 23:
                    case 24:
                    case 25:
                    case 26:
                    case 27:
                    case 28:
                    case 29:
                    case 30:
                    case 31:
                    case 32:
                    case 33:
                    case 34:
                    case 35:
                    case 36:
                    case 37:
                    case 38:
                    case 39:
                    case 40:
                    case 41:
                    case 42:
                    case 43:
                    case 44:
                        {
                            int sx = (int)sys_button_key[i, 0] / 4;
                            int sy = (int)sys_button_key[i, 1] / 4;
                            int new_val = sy * SYS_KEY_BUTTON_MOVE_END + sx;
                            if (new_val < minval && new_val > idx)
                            {
                                minval = new_val;
                                ret_idx = i;
                            }
                        }
                        break;
                }
            }
        }
        return ret_idx;
    }

    void sys_key_resize()
    {
        // Restores each active rectangle from its base copy in columns 4 to 7. It then runs
        // 15 passes, growing each side by one unit unless that would overlap another active
        // button; type-5 entries are not obstacles. Lower indices grow first within a pass, so
        // they win a contested gap.
        int i, loop_cnt;
        int j;
        int work_sx;
        int work_sy;
        int work_width;
        int work_height;
        int touch_f;
        int chk_idx;

        for (i = 0; i < KEY_ALL_WORK_IDX; i++)
        {
            int key_data = (int)sys_button_key[i, KEY_DIR_SC_UP];
            if (key_data != -1)
            {
                //
                sys_button_key[i, 0] = sys_button_key[i, 4];
                sys_button_key[i, 1] = sys_button_key[i, 5];
                sys_button_key[i, 2] = sys_button_key[i, 6];
                sys_button_key[i, 3] = sys_button_key[i, 7];
            }
        }
        for (loop_cnt = 0; loop_cnt < 15; loop_cnt++)
        {
            for (i = 0; i < KEY_ALL_WORK_IDX; i++)
            {
                int key_num = (int)sys_button_key[i, KEY_DIR_SC_UP];
                if (key_num != -1)
                {
                    // j picks the side to grow: 0 left, 1 top, 2 right, 3 bottom. Each side is
                    // tried against the rectangle as already grown by earlier sides. work_width
                    // and work_height hold the right and bottom edges, not sizes.
                    for (j = 0; j < 4; j++)
                    {
                        work_sx = (int)sys_button_key[i, 0];
                        work_sy = (int)sys_button_key[i, 1];
                        work_width = (int)sys_button_key[i, 0] + (int)sys_button_key[i, 2];
                        work_height = (int)sys_button_key[i, 1] + (int)sys_button_key[i, 3];

                        touch_f = 0;
                        switch (j)
                        {
                            case 0:
                                {
                                    work_sx--;
                                }
                                break;
                            case 1:
                                {
                                    work_sy--;
                                }
                                break;
                            case 2:
                                {
                                    work_width++;
                                }
                                break;
                            case 3:
                                {
                                    work_height++;
                                }
                                break;
                        }
                        for (chk_idx = 0; chk_idx < KEY_ALL_WORK_IDX; chk_idx++)
                        {
                            int check_key_num = (int)sys_button_key[chk_idx, KEY_DIR_SC_UP];
                            int check_key_data = (int)sys_button_key[chk_idx, KEY_DIR_SC_DN];
                            if (check_key_num != -1 && i != chk_idx && check_key_data != 5)
                            {
                                int check_sx = (int)sys_button_key[chk_idx, 0];
                                int check_sy = (int)sys_button_key[chk_idx, 1];
                                int check_width = (int)sys_button_key[chk_idx, 0] + (int)sys_button_key[chk_idx, 2];
                                int check_height = (int)sys_button_key[chk_idx, 1] + (int)sys_button_key[chk_idx, 3];
                                // The overlap test is strict, so rectangles may share an edge.
                                // Example: A ends at x 10 and B starts at 13, with A the lower
                                // index. Pass 1 grows A to 11 and B to 12. Pass 2 grows A to 12,
                                // which only touches B, and blocks B. A gains 2 units and B gains
                                // 1.
                                if (work_sx < check_width && work_width > check_sx &&
                                    work_sy < check_height && work_height > check_sy)
                                {
                                    touch_f = 1;
                                    break;
                                }
                            }
                        }
                        if (touch_f == 0)
                        {
                            sys_button_key[i, 0] = work_sx;
                            sys_button_key[i, 1] = work_sy;
                            sys_button_key[i, 2] = work_width - work_sx;
                            sys_button_key[i, 3] = work_height - work_sy;
                        }
                    }
                }
            }
        }
    }

    void sys_key_chk(int x, int y, int action)
    {
        int i;
        // Every active button whose resized rectangle contains (x, y) is visited in index order.
        // Actions 1 and 3 add the bit 1L << column 11 to joy and joyAdd when icade_btn_on_cnt is
        // positive, and action 1 also adds it to the trigger masks and sets menu_select_flg. Type
        // 1 also sets the selection number. After a bit has been produced, an overlapping type-5
        // button ends the scan, and a nonzero icade_not_flip_flg blocks all output.
        int key_cnt = 0;
        GameLib objCls = this.gameLibWork;

        switch (action)
        {
            case 1:            // 押された
            case 2:
            case 3:
                {
                    sys_key_resize();
                    for (i = 0; i < KEY_ALL_WORK_IDX; i++)
                    {
                        int check_key_num = (int)sys_button_key[i, KEY_DIR_SC_UP];
                        if (check_key_num != -1)
                        {
                            if (x >= sys_button_key[i, 0] && x < sys_button_key[i, 0] + sys_button_key[i, 2] &&
                                y >= sys_button_key[i, 1] && y < sys_button_key[i, 1] + sys_button_key[i, 3])
                            {
                                if (action == 1 || action == 3)
                                {
                                    bool keyAct = false;
                                    int key_datatype = (int)sys_button_key[i, KEY_DIR_SC_DN];
                                    switch (key_datatype)
                                    {
                                        case 1:
                                            {
                                                objCls.selNum = shared_data._selNum = check_key_num;
                                                keyAct = true;
                                            }
                                            break;
                                        default:
                                            {
                                                keyAct = true;
                                            }
                                            break;
                                    }
                                    if (key_cnt > 0 &&
                                        sys_button_key[i, KEY_DIR_SC_DN] == 5)
                                    {
                                        break;
                                    }
                                    if (keyAct && icade_not_flip_flg == 0)
                                    {
                                        long ret_joy = 1L << (int)sys_button_key[i, 11];
                                        if (icade_btn_on_cnt > 0)
                                        {
                                            gameLibWork.joy |= ret_joy;
                                            gameLibWork.joyAdd |= ret_joy;
                                            if (action == 1)
                                            {
                                                gameLibWork.joyTrg |= ret_joy;
                                                gameLibWork.joyAddTrg |= ret_joy;
                                                gameLibWork.joyNowTrg |= ret_joy;
                                                shared_data.menu_select_flg = 1;
                                            }
                                            key_cnt++;
                                        }
                                        icade_joy_mem |= ret_joy;
                                    }
                                }
                            }
                        }
                    }
                }
                break;
        }
        return;

    }

    void sys_key_time_chk()
    {
        int i;
        // Column 14 is a per-button lifetime that loses one per call. At 0 or below the slot is
        // freed by setting KEY_DIR_SC_UP to -1, the value every other method here treats as
        // inactive.
        for (i = 0; i < KEY_ALL_WORK_IDX; i++)
        {
            int key_num = (int)sys_button_key[i, KEY_DIR_SC_UP];
            if (key_num != -1)
            {
                sys_button_key[i, 14]--;
                if (sys_button_key[i, 14] <= 0)
                {
                    sys_button_key[i, KEY_DIR_SC_UP] = -1;
                }
            }
        }
    }

    void sys_key_req_num_tag(
            int num,
            int tag
        )
    {
        //※コレは始めと終わりにキーの処理を止める為に必要
        switch (tag)
        {
            // Tag 1 turns on dialog handling. Any nonzero tag sets bit 1 << tag, for example tag
            // 12 gives 4096 and tag 13 gives 8192. Flags from several calls accumulate, but
            // sys_key_req_num and sys_key_req_tag keep only the last call's values.
            case 1:
                {
                    dim_key_flg = 1;
                }
                break;
        }
        if (tag != 0)
        {
            tag_typ_flg |= 1 << tag;
        }
        sys_key_req_num = num;
        sys_key_req_tag = tag;
    }

    void icade_btn_data_init()
    {
        int i;
        GameLib objCls = this.gameLibWork;

        // Only the seven values before the -1 terminator are written, into slots 102 to 108. Each
        // is a pad button number from 4 to 11 that icade_joy_data_work_set later looks up.
        short[] data_tbl = new short[] {
            9,
            11,
            4,
            8,
            10,
            7,
            5,
            -1
        };
        for (i = 0; data_tbl[i] != -1; i++)
        {
            gameLibWork.sys_save[102 + i] = (sbyte)data_tbl[i];
        }

        return;
    }

    bool icade_btn_data_init_chk()
    {
        bool bRet = false;

        // Returns true when any slot from 102 to 108 is 0; zero marks an unset slot, so the
        // defaults need writing.
        if (gameLibWork.sys_save[102] == 0)
        {
            bRet = true;
        }
        else
        {
            for (int i = 102; i <= 108; i++)
            {
                if (gameLibWork.sys_save[i] == 0)
                {
                    bRet = true;
                    break;
                }
            }
        }
        return bRet;
    }

    // 逐次的に呼び出す
    // ※ここから本処理(OnGUIではだめ)
    void icade_key_ctrl()
    {
        // The table is rebuilt first so that this frame's cursor moves and selections use the
        // current button layout.
        check_dim_key_get();
        dim_key_move_ctrl();
    }

    void icase_joy_act_clr()
    {
        int i;
        for (i = 0; i < 12; i++)
        {
            icade_joy_act[i] = 0;
        }
    }

    // action
    void xplay_btn_act_req(
        int keyCode,
        int type
    )
    {
        int stat_idx;
        // A key code is mapped through two lookups to a button number before queuing the action;
        // -1 from the first lookup means the key has no mapping and nothing is queued.
        stat_idx = icade_key_code_tbl_idx_get(keyCode);
        if (stat_idx != -1)
        {
            int dat_idx = icade_key_code_idx_get(stat_idx);
            icase_joy_act_req_set(dat_idx, type);
        }
    }

    // action
    void icase_joy_act_req(
        int idx,
        int type
    )
    {
        int sel_no = -1;
        // Only slot indices 102 to 108 are accepted; the pad button number stored in that slot
        // receives the request.
        if (idx >= 102 && idx <= 108)
        {
            sel_no = gameLibWork.sys_save[idx];
            icase_joy_act_req_set(sel_no, type);
        }
    }

    // action
    void icase_joy_act_req_set(
        int idx,
        int type
    )
    {
        // Only buttons 4 to 11 with actions enabled take a request. type + 1 is stored so 0 can
        // mean none, and a later request before the frame is consumed replaces an earlier one.
        if (idx >= 4 &&
            idx < 12 &&
            icade_joy_act_chk[idx] != 0)
        {
            icade_joy_act[idx] = (sbyte)(type + 1);
        }
    }

    // action
    long icase_joy_act_chk(
        int idx
    )
    {
        int datidx;
        long ret_joy = 0;
        // Buttons with actions enabled return the icade_joy_tbl entry for the requested type, or 0
        // when nothing is pending. A stored 2 (type 1) reads column 1. Other buttons always read
        // column 0 of their row.
        datidx = (int)icade_joy_data_idx[idx];
        if (icade_joy_act_chk[idx] != 0)
        {
            int type;
            type = (int)icade_joy_act[idx];
            if (type > 0)
            {
                ret_joy = icade_joy_tbl[datidx][type - 1];
            }
        }
        else
        {
            ret_joy = icade_joy_tbl[datidx][0];
        }
        return ret_joy;
    }

    // action
    void icade_joy_data_work_set()
    {
        int i, j;
        int work_idx;
        GameLib objCls = this.gameLibWork;

        sbyte[] dat_tbl = new sbyte[] {
		  0,0,0,
		//-------
		  1,1,
		  1,1
    	};

        // Buttons 0 to 3 use rows 0 to 3 without actions. Each button from 4 to 11 is looked up in
        // slots 102 to 108: slot offset n gives row 4 + n, and actions are on for offsets 3 to 6.
        // With the defaults, button 9 in slot 102 gets row 4 without actions and button 8 in slot
        // 105 gets row 7 with actions. Buttons found in no slot keep their earlier values.
        icade_joy_data_idx[0] = 0;
        icade_joy_data_idx[1] = 1;
        icade_joy_data_idx[2] = 2;
        icade_joy_data_idx[3] = 3;
        icade_joy_act_chk[0] = 0;
        icade_joy_act_chk[1] = 0;
        icade_joy_act_chk[2] = 0;
        icade_joy_act_chk[3] = 0;
        for (i = 4; i < 12; i++)
        {
            work_idx = -1;
            for (j = 102; j <= 108; j++)
            {
                if (gameLibWork.sys_save[j] == i)
                {
                    work_idx = j;
                    break;
                }
            }
            if (work_idx != -1)
            {
                int new_idx = work_idx - 102;
                icade_joy_data_idx[i] = (sbyte)(4 + new_idx);
                icade_joy_act_chk[i] = dat_tbl[new_idx];
            }
        }

        icase_joy_act_clr();
        return;
    }

    // action
    long icade_joy_data_get(
        int btnNum
    )
    {
        long myret = 0;
        int i;
        int data;

        // Both flags are reset on every call, including the early returns, so a caller must read
        // them before calling again.
        code_escape_on = code_menu_on = false;

        if (btnNum < 0)
        {
            return 0;
        }
        if (icade_not_flip_flg != 0)
        {
            return 0;
        }
        // A btnNum of 12 or more selects all twelve buttons (4095 is the twelve low bits); any
        // other value selects one. Table entries -2 and -3 are codes, not bits: they set the
        // escape or menu flag and add nothing.
        if (btnNum >= 12)
        {
            data = 4095;
        }
        else
        {
            data = 1 << btnNum;
        }

        for (i = 0; i < 12; i++)
        {
            if ((data & (1 << i)) != 0)
            {
                if (icade_button_selected[i])
                {
                    long dat;
                    long add_dat = 0;
                    dat = icase_joy_act_chk(i);
                    if (dat == -2)
                    {   // ESCAPE
                        add_dat = 0;
                        code_escape_on = true;
                    }
                    else if (dat == -3)
                    {   // MENU
                        add_dat = 0;
                        code_menu_on = true;
                    }
                    else
                    {
                        add_dat = dat;
                    }
                    myret |= add_dat;
                }
            }
        }
        return myret;
    }

    // action
    int sys_button_key_idx_get(
        int typ,
        int dat
    )
    {
        int i;
        int ret = -1;

        // Returns the lowest-index active row whose column typ equals dat, or -1 when there is
        // none.
        for (i = 0; i < KEY_ALL_WORK_IDX; i++)
        {
            if (sys_button_key[i, KEY_DIR_SC_UP] != -1)
            {
                if (sys_button_key[i, typ] == dat)
                {
                    ret = i;
                    break;
                }
            }
        }

        return ret;
    }

    // action
    long dim_key_tag_joy_get(
        int tag
    )
    {
        long myret = 0;
        // A tag of 0, no matching row, or a zero column 11 all give 0.
        if (tag != 0)
        {
            int work_idx = sys_button_key_idx_get(KEY_DIR_SC_DN, tag);
            if (work_idx != -1)
            {
                int key_id = (int)sys_button_key[work_idx, 11];
                if (key_id != 0)
                {
                    myret = 1L << key_id;
                }
            }
        }
        return myret;
    }

    // action
    long dim_key_tag_dir_btn_get(
        int tagFlg
    )
    {
        long myret = 0;
        int work_key_data_type = 0;
        // Each pair (flag 128 or SYS_KEY_BUTTON_OFF; SYS_KEY_BUTTON_MOVE_END or SYS_KEY_BUTTON_ON)
        // gives at most one type. It is the first one whose flag is in tagFlg and whose pad button
        // 0 to 3 is selected. Flag 128 is tag 7 and maps to type 7.
        if ((tagFlg & 128) != 0 && icade_button_selected[0])
        {
            work_key_data_type = 7;
        }
        else if ((tagFlg & SYS_KEY_BUTTON_OFF) != 0 && icade_button_selected[2])
        {
            work_key_data_type = 9;
        }
        myret |= dim_key_tag_joy_get(work_key_data_type);

        work_key_data_type = 0;
        if ((tagFlg & SYS_KEY_BUTTON_MOVE_END) != 0 && icade_button_selected[3])
        {
            work_key_data_type = 10;
        }
        else if ((tagFlg & SYS_KEY_BUTTON_ON) != 0 && icade_button_selected[1])
        {
            work_key_data_type = 8;
        }
        myret |= dim_key_tag_joy_get(work_key_data_type);
        return myret;
    }

    int icade_pos_num_get(
        int x,
        int y
    )
    {
        int idx;
        GameLib objCls = this.gameLibWork;

        // An empty cell returns -1.
        idx = check_key_dim_tbl[x][y];
        int btnname = -1;
        if (idx != -1)
        {
            btnname = (int)sys_button_key[idx, KEY_DIR_SC_UP];
        }
        return btnname;
    }

    void icade_csr_move_num_set(
        int x,
        int y,
        int snd
        )
    {
        int pos_num;
        GameLib objCls = this.gameLibWork;

        // The selection changes only for a cell holding a button number of 0 or more. The sound
        // plays only when snd is nonzero, and dim_key_csr_move clears it on page turns.
        pos_num = icade_pos_num_get(x, y);
        if (pos_num >= 0)
        {
            objCls.selNum = shared_data._selNum = pos_num;
            if (snd != 0)
            {
                snd_req_sub(objCls, 23, 1);
            }
        }
    }
}
