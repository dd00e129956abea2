public partial class gameSystem
{
	/// <summary>
	/// Cycle table for b_icade_col_par_get_sub. The -1 ends it, so the length is counted at run
	/// time. The ten values fall from 100 to 50 and climb back, so the cycle wraps without a jump.
	/// </summary>
	private int[] b_col_par_tbl = { 100, 90, 80, 70, 60, 50, 60, 70, 80, 90, -1 };
	/// <summary>
	/// Rising counterpart used by b_up_icade_col_par_get_sub. It is also -1 terminated: ten values
	/// go 0 up to 50 and back to 10.
	/// </summary>
	private int[] b_up_col_par_tbl = { 0, 10, 20, 30, 40, 50, 40, 30, 20, 10, -1 };
	/// <summary>
	/// Held state for the twelve button slots. A slot is the bit position of the mask passed to
	/// icade_setState. Slots 0-3 are the ones that set the cursor deltas there, and
	/// icade_move_key_on tests only those four.
	/// </summary>
	private bool[] icade_button_selected = new bool[12];
	/// <summary>
	/// Per slot, a bitmask of the source types (icade_button_type_now) that pressed it. A press ORs
	/// a bit in; any release clears the whole mask. icade_key_err_release_chk tests these bits.
	/// </summary>
	private short[] icade_button_type = new short[12];
	
	private void icade_opt_chk(sbyte[] idx_cnt_tbl, sbyte[] syssave_idx_tbl, sbyte[] typ_tbl)
	{
		// icade_btn_num_trg is a one-shot slot number. It is reset to -1 at the end of this block,
		// so each trigger is handled once.
		if(icade_btn_num_trg != -1)
		{
			if(icade_btn_num_trg == 1)
			{
				// Slot 1 with the cursor on column 0 moves it to the row's last column. With
				// idx_cnt_tbl[y] = 4, x becomes 3. Any other x is passed on unchanged.
				if(check_dim_key_csr_x == 0)
				{
					check_dim_key_csr_x = idx_cnt_tbl[check_dim_key_csr_y] - 1;
				}
				else
				{
					this.icade_csr_move_num_set(check_dim_key_csr_x, check_dim_key_csr_y, 0);
				}
			}
			else if(icade_btn_num_trg == 3)
			{
				// Slot 3 with the cursor on the row's last column moves it back to column 0.
				if(check_dim_key_csr_x == idx_cnt_tbl[check_dim_key_csr_y] - 1)
				{
					check_dim_key_csr_x = 0;
				}
				else
				{
					this.icade_csr_move_num_set(check_dim_key_csr_x, check_dim_key_csr_y, 0);
				}
			}
			// Slots 0 and 2 change the row, so x is reloaded from that row's saved value. Rows
			// whose type is 1 always start at column 0. A null typ_tbl treats every row as type 0.
			if(icade_btn_num_trg == 0 || icade_btn_num_trg == 2)
			{
				int save_idx;
				int typ = 0;
				if(typ_tbl != null)
				{
					typ = (int)typ_tbl[(int)check_dim_key_csr_y];
				}
				save_idx = (int)syssave_idx_tbl[(int)check_dim_key_csr_y];
				if(typ != 1)
				{
					check_dim_key_csr_x = (int)this.gameLibWork.sys_save[save_idx];
				}
				else
				{
					check_dim_key_csr_x = 0;
				}
				this.icade_csr_move_num_set(check_dim_key_csr_x, check_dim_key_csr_y, 0);
			}
			this.icade_btn_num_trg = -1;
		}
		// Button reassignment needs typ_tbl. Note that icade_opt_chg_btn is not reset to -1 in
		// this method.
		if(icade_opt_chg_btn != -1 && typ_tbl != null)
		{
			gameSystem.GameLib lib = this.gameLibWork;
			int row = 0;
			int cnt = 0;
			int total = 0;
			// Turns the flat option number into a row by adding row counts. With counts {3,2,4}
			// and icade_opt_chg_num 4, row 0 covers 0-2 and row 1 covers 3-4, so row is 1. There
			// is no bound, so icade_opt_chg_num must be below the sum of the counts.
			while(true)
			{
				cnt = (int)idx_cnt_tbl[row];
				if(icade_opt_chg_num < total + cnt)
				{
					break;
				}
				total += cnt;
				row++;
			}
			int chg_row = row;
			int chg_idx = (int)syssave_idx_tbl[chg_row];
			int chg_val = (int)this.gameLibWork.sys_save[chg_idx];
			// Nothing changes if the row already holds the requested button.
			if(chg_val != icade_opt_chg_btn)
			{
				row = 0;
				// syssave_idx_tbl is scanned up to its first 0 entry. A save index of 0 therefore
				// ends the scan.
				while(syssave_idx_tbl[row] != 0)
				{
					if(chg_row != row && (int)typ_tbl[row] == 1)
					{
						int idx = (int)syssave_idx_tbl[row];
						int val = (int)this.gameLibWork.sys_save[idx];
						// Another type-1 row already uses the requested button, so the two rows
						// swap values. That row takes the old value and the chosen row takes the
						// new button. The value is stored only through this swap: if no other row
						// holds the button, sys_save is left as it was. After the swap, the sound
						// is requested, 256 bytes of sys_save are saved, and the joystick data is
						// rebuilt.
						if(val == icade_opt_chg_btn)
						{
							this.gameLibWork.sys_save[idx] = (sbyte)chg_val;
							this.gameLibWork.sys_save[chg_idx] = (sbyte)icade_opt_chg_btn;
							snd_req_sub(lib, 24, 1);
							data_idx_save(lib, this.gameLibWork.sys_save, 0, 0, 256);
							this.icade_joy_data_work_set();
						}
					}
					row++;
				}
			}
		}
	}
	
	/// <summary>
	/// Steps the pulse every two sysTim ticks.
	/// </summary>
	private int icade_col_par_get()
	{
		return this.icade_col_par_get_sub(2, this.gameLibWork.sysTim);
	}
	
	private int icade_col_par_get_sub(int wait, int time)
	{
		int cnt = 0;
		int[] array = new int[]
		{
			99, 
			87, 
			75, 
			62, 
			51, 
			51, 
			62, 
			75, 
			87, 
			99, 
			-1
		};
		// An empty loop counts the entries before -1; here that is 10.
		for(cnt = 0; array[cnt] != -1; cnt++)
		{
		}
		// Each value lasts `wait` ticks, so one full cycle is wait*10 ticks. With time 25 and wait
		// 2: 25/2 = 12, 12 % 10 = 2, giving 75.
		return array[time / wait % cnt];
	}
	
	private int icade_fnt_col_get()
	{
		int[] array = new int[]
		{
			16777215, 
			14737632, 
			12632256, 
			10526880, 
			8421504, 
			8421504, 
			10526880, 
			12632256, 
			14737632, 
			16777215, 
			-1
		};
		gameSystem.GameLib lib = this.gameLibWork;
		int i;
		// The length is counted the same way. There is no wait divisor, so the value changes on
		// every sysTim tick.
		for(i = 0; array[i] != -1; i++)
		{
		}
		// With sysTim 13 the index is 13 % 10 = 3, the fourth entry.
		return array[lib.sysTim % i];
	}
	
	private int b_icade_col_par_get()
	{
		return this.b_icade_col_par_get_sub(2, this.gameLibWork.sysTim);
	}
	
	private int b_icade_col_par_get_sub(int wait, int time)
	{
		int i;
		for(i = 0; this.b_col_par_tbl[i] != -1; i++)
		{
		}
		// With time 14 and wait 2: 14/2 = 7, 7 % 10 = 7, giving 80.
		return this.b_col_par_tbl[time / wait % i];
	}
	
	private int b_up_icade_col_par_get_sub(int wait, int time)
	{
		int i;
		for(i = 0; this.b_up_col_par_tbl[i] != -1; i++)
		{
		}
		// With time 10 and wait 2: 10/2 = 5, 5 % 10 = 5, giving the peak 50.
		return this.b_up_col_par_tbl[time / wait % i];
	}
	
	private bool icade_move_key_on()
	{
		bool result = false;
		// True if any of the four direction slots 0-3 is held.
		for(int i = 0; i <= 3; i++)
		{
			if(this.icade_button_selected[i])
			{
				result = true;
				break;
			}
		}
		return result;
	}
	
	private void icade_key_csr_init()
	{
		// -1 marks the cursor as unset, so the next icade_key_csr_get takes its argument as the
		// starting position.
		this.shared_data._selNum = -1;
	}
	
	private int icade_key_csr_get(int csr)
	{
		// The argument is used only while the cursor is unset. After that the stored value is
		// returned and csr is ignored.
		if(this.shared_data._selNum == -1)
		{
			this.icade_key_csr_set(csr);
		}
		return this.shared_data._selNum;
	}
	
	private void icade_key_csr_set(int csr)
	{
		// Stores the cursor and also passes it on to check_dem_key_csr_pos_set with -1 as the
		// second argument.
		this.shared_data._selNum = csr;
		this.check_dem_key_csr_pos_set(csr, -1);
	}
	
	private void icade_init()
	{
		for(int i = 0; i < 12; i++)
		{
			this.icade_button_selected[i] = false;
			this.icade_button_type[i] = 0;
		}
		this.dim_key_reset();
		this.code_escape_on = (this.code_menu_on = false);
		// -1 means no source type. icade_setState leaves icade_button_type untouched until a type
		// is set.
		this.icade_button_type_now = -1;
		this.icade_btn_on_cnt = 0;
		this.icade_joy_mem = 0L;
	}
	
	private void icade_setState(bool state, int button)
	{
		int btn = -1;
		// button must be a single bit 1<<n with n from 0 to 11. Zero, multi-bit or higher masks
		// leave btn at -1 and are ignored. Events are also dropped while icade_active is false.
		switch(button)
		{
		case 1:
			btn = 0;
			break;
		case 2:
			btn = 1;
			break;
		case 4:
			btn = 2;
			break;
		case 8:
			btn = 3;
			break;
		case 16:
			btn = 4;
			break;
		case 32:
			btn = 5;
			break;
		case 64:
			btn = 6;
			break;
		case 128:
			btn = 7;
			break;
		case 256:
			btn = 8;
			break;
		case 512:
			btn = 9;
			break;
		case 1024:
			btn = 10;
			break;
		case 2048:
			btn = 11;
			break;
		}
		if(btn >= 0 && this.icade_active)
		{
			if(this.icade_button_type_now != -1)
			{
				if(state)
				{
					// A press records its source type. A release clears every type for the slot,
					// whatever type released it.
					this.icade_button_type[btn] |= (short)(1 << (int)this.icade_button_type_now);
				}
				else
				{
					this.icade_button_type[btn] = 0;
				}
			}
			// Only a real change of state is acted on, so repeated presses or releases of a held
			// slot do nothing.
			if(this.icade_button_selected[btn] != state)
			{
				this.icade_button_selected[btn] = state;
				// The first press while sys_key_flg is 0 latches the key, with a wait of 8 and
				// icade_btn_num set. A press that arrives while the flag is busy falls to the else
				// branch.
				if(state && this.sys_key_flg == 0)
				{
					this.sys_key_flg = 1;
					this.sys_key_wait = 8;
					this.icade_btn_num = btn;
					if(btn >= 4)
					{
						// A non-direction slot equal to the slot stored in sys_save[102] sets
						// sys_menu_csr_select to 1.
						if(btn == (int)this.gameLibWork.sys_save[102])
						{
							this.sys_menu_csr_select = 1;
						}
					}
					else
					{
						// Direction deltas: slot 0 gives y -1, slot 1 gives x +1, slot 2 gives y
						// +1, slot 3 gives x -1.
						switch(btn)
						{
						case 0:
							this.sys_menu_csr_add_x = 0;
							this.sys_menu_csr_add_y = -1;
							break;
						case 1:
							this.sys_menu_csr_add_x = 1;
							this.sys_menu_csr_add_y = 0;
							break;
						case 2:
							this.sys_menu_csr_add_x = 0;
							this.sys_menu_csr_add_y = 1;
							break;
						case 3:
							this.sys_menu_csr_add_x = -1;
							this.sys_menu_csr_add_y = 0;
							break;
						}
					}
				}
				else
				{
					// This runs on a release, or on a press made while another key is latched. A
					// busy latch moves to state 3.
					if(this.sys_key_flg != 0)
					{
						this.sys_key_flg = 3;
					}
					if(btn >= 4)
					{
						// For slots 4 and up, select state 2 becomes -1 and any other state
						// becomes 0.
						if(this.sys_menu_csr_select == 2)
						{
							this.sys_menu_csr_select = -1;
						}
						else
						{
							this.sys_menu_csr_select = 0;
						}
					}
				}
			}
		}
	}
	
	private void icade_buttonDown(int button)
	{
		this.icade_setState(true, button);
	}
	
	private void icade_buttonUp(int button)
	{
		this.icade_setState(false, button);
	}
	
	private int icade_key_code_tbl_idx_get(int keyCode)
	{
		int result = -1;
		int i;
		// Linear search of column 0, up to the -1 row. It returns the first matching row, or -1.
		for(i = 0; gameSystem.icade_key_code_tbl[i][0] != -1; i++)
		{
			if((int)gameSystem.icade_key_code_tbl[i][0] == keyCode)
			{
				result = i;
				break;
			}
		}
		return result;
	}
	
	private bool key_code_event_down_chk(int code)
	{
		bool result = false;
		// Maps table codes to inputs. Codes 4-11 and 16-23 are letter keys. Codes 24-27 are bits
		// 1, 64, 8 and 128 of the analog trigger mask. Codes 28-33 are Input_GetButtonDown ids,
		// not in order. Code 34 is Return and 35-40 are F1-F6. Any other code returns false.
		switch(code)
		{
		case 4:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Y);
			break;
		case 5:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.H);
			break;
		case 6:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.U);
			break;
		case 7:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.J);
			break;
		case 8:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.I);
			break;
		case 9:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.K);
			break;
		case 10:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.O);
			break;
		case 11:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.L);
			break;
		case 16:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.T);
			break;
		case 17:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.R);
			break;
		case 18:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F);
			break;
		case 19:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.N);
			break;
		case 20:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.M);
			break;
		case 21:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.P);
			break;
		case 22:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.G);
			break;
		case 23:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.V);
			break;
		case 24:
			if((this.chk_real_ana_key_trg & 1L) != 0L)
			{
				result = true;
			}
			break;
		case 25:
			if((this.chk_real_ana_key_trg & 64L) != 0L)
			{
				result = true;
			}
			break;
		case 26:
			if((this.chk_real_ana_key_trg & 8L) != 0L)
			{
				result = true;
			}
			break;
		case 27:
			if((this.chk_real_ana_key_trg & 128L) != 0L)
			{
				result = true;
			}
			break;
		case 28:
			result = Input_GetButtonDown(4);
			break;
		case 31:
			result = Input_GetButtonDown(5);
			break;
		case 29:
			result = Input_GetButtonDown(6);
			break;
		case 30:
			result = Input_GetButtonDown(7);
			break;
		case 32:
			result = Input_GetButtonDown(9);
			break;
		case 33:
			result = Input_GetButtonDown(8);
			break;
		case 34:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Return);
			break;
		case 35:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F1);
			break;
		case 36:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F2);
			break;
		case 37:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F3);
			break;
		case 38:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F4);
			break;
		case 39:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F5);
			break;
		case 40:
			result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F6);
			break;
		}
		return result;
	}
	
	private bool key_code_event_up_chk(int code)
	{
		bool result = false;
		switch(code)
		{
		case 4:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.Y);
			break;
		case 5:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.H);
			break;
		case 6:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.U);
			break;
		case 7:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.J);
			break;
		case 8:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.I);
			break;
		case 9:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.K);
			break;
		case 10:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.O);
			break;
		case 11:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.L);
			break;
		case 16:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.T);
			break;
		case 17:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.R);
			break;
		case 18:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.F);
			break;
		case 19:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.N);
			break;
		case 20:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.M);
			break;
		case 21:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.P);
			break;
		case 22:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.G);
			break;
		case 23:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.V);
			break;
		case 24:
			// Analog release is a falling edge: the bit was set in chk_real_ana_key_old and is
			// clear in chk_real_ana_key.
			if((this.chk_real_ana_key_old & 1L) != 0L && (this.chk_real_ana_key & 1L) == 0L)
			{
				result = true;
			}
			break;
		case 25:
			if((this.chk_real_ana_key_old & 64L) != 0L && (this.chk_real_ana_key & 64L) == 0L)
			{
				result = true;
			}
			break;
		case 26:
			if((this.chk_real_ana_key_old & 8L) != 0L && (this.chk_real_ana_key & 8L) == 0L)
			{
				result = true;
			}
			break;
		case 27:
			if((this.chk_real_ana_key_old & 128L) != 0L && (this.chk_real_ana_key & 128L) == 0L)
			{
				result = true;
			}
			break;
		case 28:
			result = Input_GetButtonUp(4);
			break;
		case 31:
			result = Input_GetButtonUp(5);
			break;
		case 29:
			result = Input_GetButtonUp(6);
			break;
		case 30:
			result = Input_GetButtonUp(7);
			break;
		case 32:
			result = Input_GetButtonUp(9);
			break;
		case 33:
			result = Input_GetButtonUp(8);
			break;
		case 34:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.Return);
			break;
		case 35:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.F1);
			break;
		case 36:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.F2);
			break;
		case 37:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.F3);
			break;
		case 38:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.F4);
			break;
		case 39:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.F5);
			break;
		case 40:
			result = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.F6);
			break;
		}
		return result;
	}
	
	private bool key_code_event_now_chk(int code)
	{
		bool result = false;
		// Same code map as the down and up checks, but it reports the current held state.
		switch(code)
		{
		case 4:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.Y);
			break;
		case 5:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.H);
			break;
		case 6:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.U);
			break;
		case 7:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.J);
			break;
		case 8:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.I);
			break;
		case 9:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.K);
			break;
		case 10:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.O);
			break;
		case 11:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.L);
			break;
		case 16:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.T);
			break;
		case 17:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.R);
			break;
		case 18:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.F);
			break;
		case 19:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.N);
			break;
		case 20:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.M);
			break;
		case 21:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.P);
			break;
		case 22:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.G);
			break;
		case 23:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.V);
			break;
		case 24:
			if((this.chk_real_ana_key & 1L) != 0L)
			{
				result = true;
			}
			break;
		case 25:
			if((this.chk_real_ana_key & 64L) != 0L)
			{
				result = true;
			}
			break;
		case 26:
			if((this.chk_real_ana_key & 8L) != 0L)
			{
				result = true;
			}
			break;
		case 27:
			if((this.chk_real_ana_key & 128L) != 0L)
			{
				result = true;
			}
			break;
		case 28:
			result = Input_GetButton(4);
			break;
		case 31:
			result = Input_GetButton(5);
			break;
		case 29:
			result = Input_GetButton(6);
			break;
		case 30:
			result = Input_GetButton(7);
			break;
		case 32:
			result = Input_GetButton(9);
			break;
		case 33:
			result = Input_GetButton(8);
			break;
		case 34:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.Return);
			break;
		case 35:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.F1);
			break;
		case 36:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.F2);
			break;
		case 37:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.F3);
			break;
		case 38:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.F4);
			break;
		case 39:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.F5);
			break;
		case 40:
			result = UnityEngine.Input.GetKey(UnityEngine.KeyCode.F6);
			break;
		}
		return result;
	}
	
	private int icade_key_idx_get()
	{
		int result = -1;
		int i;
		// Column 3 chooses the edge: 0 tests key-down, anything else tests key-up. The first
		// matching row wins, so table order sets priority and at most one event is reported per
		// call.
		for(i = 0; gameSystem.icade_key_code_tbl[i][0] != -1; i++)
		{
			if((int)gameSystem.icade_key_code_tbl[i][3] == 0)
			{
				if(this.key_code_event_down_chk((int)gameSystem.icade_key_code_tbl[i][0]))
				{
					result = i;
					break;
				}
			}
			else if(this.key_code_event_up_chk((int)gameSystem.icade_key_code_tbl[i][0]))
			{
				result = i;
				break;
			}
		}
		return result;
	}
	
	private int icade_key_code_idx_get(int id)
	{
		int btn = (int)gameSystem.icade_key_code_tbl[id][2];
		// Column 2 names a slot directly, unless bit 4096 is set. In that case the low 12 bits
		// index sys_save, which holds the slot. For example, 4100 & 4095 = 4 reads sys_save[4].
		// The result is used as a shift and as an index into 12-entry arrays, so it must be 0-11.
		if((btn & 4096) != 0)
		{
			btn &= 4095;
			btn = (int)this.gameLibWork.sys_save[btn];
		}
		return btn;
	}
	
	private void icade_key_err_release_chk()
	{
		int btn;
		int i;
		int release;
		int held = release = 0;
		i = 0;
		while(gameSystem.icade_key_code_tbl[i][0] != -1)
		{
			// Only rows with column 1 = 1 (release) and column 3 = 1 (found on key-up) are
			// checked. Their held slot must also carry that row's type bit.
			if((int)gameSystem.icade_key_code_tbl[i][1] == 1)
			{
				if((int)gameSystem.icade_key_code_tbl[i][3] == 1)
				{
					btn = this.icade_key_code_idx_get(i);
					int typ = (int)gameSystem.icade_key_code_tbl[i][4];
					if(this.icade_button_selected[btn] && ((int)this.icade_button_type[btn] & 1 << typ) != 0)
					{
						int bit = 1 << btn;
						// A slot is queued for release only if no row seen so far found one of its
						// keys still down. Once any row finds a key down, the slot stays in held
						// and is taken out of release, even if later rows see their keys up.
						if((held & bit) == 0 && !this.key_code_event_now_chk((int)gameSystem.icade_key_code_tbl[i][0]))
						{
							this.icade_button_type_now = (short)typ;
							release |= bit;
						}
						else
						{
							held |= bit;
							release &= ~bit;
						}
					}
				}
			}
			i++;
		}
		// Each queued slot gets a release. icade_button_type_now keeps the type of the last queued
		// row.
		if(release != 0)
		{
			i = 0;
			while(i < 12)
			{
				if((release & 1 << i) != 0)
				{
					this.icade_buttonUp(1 << i);
				}
				i++;
			}
		}
	}
	
	public void icade_key_event_chk()
	{
		// Per-call entry point. It handles at most one table event. Column 4 gives the source type
		// and column 1 chooses press (0) or release.
		int idx = this.icade_key_idx_get();
		if(idx >= 0)
		{
			int button = this.icade_key_code_idx_get(idx);
			this.icade_button_type_now = gameSystem.icade_key_code_tbl[idx][4];
			if((int)gameSystem.icade_key_code_tbl[idx][1] == 0)
			{
				this.icade_buttonDown(1 << button);
			}
			else
			{
				this.icade_buttonUp(1 << button);
			}
		}
		else
		{
			// With no edge event this call, releases are checked against the current key state
			// instead.
			this.icade_key_err_release_chk();
		}
		// icade_active is set only after the event above is dispatched. While it is still false,
		// icade_setState drops that event.
		if(!this.icade_active)
		{
			this.icade_active = true;
		}
	}
	
	public bool IsButtonDownSoftKey(bool isCheck, int sftKeyCheck)
	{
		bool result = false;
		if(isCheck)
		{
			// Only code 100 is handled, as a down edge on JoystickButton2. Any other code, or
			// isCheck false, returns false.
			if(sftKeyCheck == 100)
			{
				result = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.JoystickButton2);
			}
		}
		return result;
	}
}
