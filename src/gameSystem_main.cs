/*
 * Connects gameSystem to the Unity lifecycle. Start publishes this instance through GSYS and
 * Glb.Wk and then sets up the screen and the game. Update runs one game frame and then starts any
 * coroutine that the frame requested.
 */
using UnityEngine;

public partial class gameSystem
{
	// 動作中のゲームシステム
	public static gameSystem GSYS;

	// メニューの制御・描画・戻り関数
	public delegate void Delegate(GameLib app);

	// ガチャ演出オブジェクト
	Gatya.Object GatyaObject;

	//----------------------------------------------------------------
	// 起動: グローバルを設定し、画面サイズとシステムを初期化する
	//----------------------------------------------------------------
	void Start()
	{
		GSYS = this;
		Glb.Wk.game_system = this;
		Glb.Wk.main_camear = camera;
		// GameObject.Find returns null when no object named Particle2 exists, and GetComponent
		// would then throw, so the scene must contain that object.
		Glb.Wk.touch_particle = (ParticleScript2)GameObject.Find("Particle2").GetComponent("ParticleScript2");
		set_screen_size();
		game_sys_init();
		// 起動画面 (最初のフレームから描く; init_start_end が解放する)
		image_set_tbl(15);
		image_set_tbl(16);
	}

	//----------------------------------------------------------------
	// 1 フレーム: 描画リクエストの枠の中でゲームを進め、要求されたコルーチンを起動する
	//----------------------------------------------------------------
	void Update()
	{
		// game_exec runs between req_init/g2d_req_init and req_flush/req_end, so every draw
		// request it makes belongs to this frame. Coroutines start only after the frame has been
		// flushed.
		not_flip_cnt_ctrl();
		req_init();
		g2d_req_init(layer_zoom[cam_layer]);
		game_exec();
		req_flush(0);
		req_end();
		coroutine_start();
	}

	// coroutine_make_flg: 1 マップ読み込み, 3 データダウンロード, 4 ハッシュチェック, 5 ver.txt
	void coroutine_start()
	{
		switch (coroutine_make_flg) {
		case 1:
			coroutine_pha = 1;
			StartCoroutine(coroutine_map_res_read(gameLibWork));
			break;
		case 3:
			StartCoroutine(coroutine_data_download(gameLibWork));
			break;
		case 4:
			StartCoroutine(coroutine_data_chk(gameLibWork));
			break;
		case 5:
			StartCoroutine(coroutine_ver_download(gameLibWork));
			break;
		}
		// The flag is cleared on every path, so one request starts exactly one coroutine, and any
		// value other than 1, 3, 4 or 5 is dropped.
		coroutine_make_flg = 0;
	}
}
