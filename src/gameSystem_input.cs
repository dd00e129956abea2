using UnityEngine;

public partial class gameSystem
{
	// キー番号 (KEY_DIR_n = n + 14)
	public const int KEY_DIR_4 = 18;
	public const int KEY_DIR_15 = 29;
	public const int KEY_DIR_24 = 38;
	public const int KEY_DIR_25 = 39;
	public const int KEY_DIR_27 = 41;
	public const int KEY_DIR_28 = 42;
	public const int KEY_DIR_29 = 43;
	public const int KEY_DIR_31 = 45;
	public const int KEY_DIR_42 = 56;
	public const int KEY_DIR_ASTER = 47;		// *
	public const int KEY_DIR_SHARP = 48;		// # ('0' と同じ値: 数字入力は j - KEY_DIR_SHARP)
	public const int KEY_DIR_ANA_ALL2 = 51;
	public const int KEY_DIR_ANA_ALL3 = 52;
	public const int KEY_DIR_ANA_ALL4 = 53;

	// キービット (_KEY_DIR_x = 1 << KEY_DIR_x)
	public const long _KEY_DIR_SC_UP = 1L << KEY_DIR_SC_UP;
	public const long _KEY_DIR_SC_DN = 1L << KEY_DIR_SC_DN;
	public const long _KEY_DIR_2 = 1L << KEY_DIR_2;
	public const long _KEY_DIR_3 = 1L << KEY_DIR_3;
	public const long _KEY_DIR_4 = 1L << KEY_DIR_4;
	public const long _KEY_DIR_5 = 1L << KEY_DIR_5;
	public const long _KEY_DIR_6 = 1L << KEY_DIR_6;
	public const long _KEY_DIR_7 = 1L << KEY_DIR_7;
	public const long _KEY_DIR_8 = 1L << KEY_DIR_8;
	public const long _KEY_DIR_14 = 1L << KEY_DIR_14;
	public const long _KEY_DIR_15 = 1L << KEY_DIR_15;
	public const long _KEY_DIR_17 = 1L << KEY_DIR_17;
	public const long _KEY_DIR_20 = 1L << KEY_DIR_20;
	public const long _KEY_DIR_24 = 1L << KEY_DIR_24;
	public const long _KEY_DIR_25 = 1L << KEY_DIR_25;
	public const long _KEY_DIR_MENU = 1L << KEY_DIR_MENU;
	public const long _KEY_DIR_ANA_ALL2 = 1L << KEY_DIR_ANA_ALL2;
	public const long _KEY_DIR_ANA_ALL3 = 1L << KEY_DIR_ANA_ALL3;
	public const long _KEY_DIR_ANA_ALL4 = 1L << KEY_DIR_ANA_ALL4;
}
