using UnityEngine;

/*
 * ゲーム全体の定数とワーク
 */
public partial class Glb
{
	// テクスチャスロット数 (198, 199 はフォント等で使用)
	public const int TEX_MAX = 200;
	// 描画リクエスト数
	public const int REQ_SIZE = 5000;
	// フォント数 (map_img_set はフォントを 1 つ読む)
	public const int FONT_MAX = 1;

	//----------------------------------------------------------
	//	定義
	//----------------------------------------------------------
	public class Def
	{
		// フレームレート: 通常とバトル中 (set_fps)
		public const int FPS = 30;
		public const int BFPS = 60;

		// スプライトのブレンド: 通常は req_flg にそのまま入る 0。
		// 加算は fillTriangle / fillRect_halfRGB / fill_gradation で 16 に置き換わる。
		// 横は fill_gradation で左から右へのグラデーション。
		public const int SPR_BLEND_NORMAL = 0;
		public const int SPR_BLEND_ADD = 1;
		public const int SPR_BLEND_YOKO = 2;

		// map_img_set の読み込み段階: フォント -> 常駐画像 -> 非常駐画像
		public const int IMG_MAP_SET_FONT = 0;
		public const int IMG_MAP_SET_JYOU = 1;
		public const int IMG_MAP_SET_HIJYOU = 2;
	}

	//----------------------------------------------------------
	//	ワーク
	//----------------------------------------------------------
	public class Wk
	{
		// 動作中のゲームシステム
		public static gameSystem game_system;
		// メインカメラ
		public static Camera main_camear;
		// タッチ時のパーティクル
		public static ParticleScript2 touch_particle;
		// ムービー再生要求
		public static int mv_req_flg;
		// ムービーを引き伸ばして再生する端末なら 1
		public static int mv_nexus_flg;
	}
}
