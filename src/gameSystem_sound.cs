using UnityEngine;

public partial class gameSystem
{
	// システム効果音 (snd_req_sub の番号)
	// 他のファイルでは 24 に「決定音再生」、23 に「選択音再生」とある。
	public const int SE_CUR = 23;		// カーソル移動 (選択音)
	public const int SE_DEC = 24;		// 決定音

	// BGM 番号 (bgm_req の番号)
	// 1 は戦闘、5 はタイトルで直接番号が使われている。マップの既定曲は番号表にないので 0 とする。
	public enum E_BGM
	{
		MAP_BGM = 0,		// マップの既定曲 (scr_hensu[460] が 0 のとき)
	}

	// メニューから戻るときのキャンセル音を鳴らさないフラグ
	int menu_ret_snd_cancel_flg;

	// スクリプトが覚えておく曲番号 (Slb.SndDrv.last_snd_no を保存して後で bgm_req に渡す)
	int scr_snd_memo;

	//-------------------------------------------------------------------------
	// BGM 停止
	// 曲番号 (shared_data.bgm_no) は残すので、メニューなどから戻るときの bgm_req(bk_bgm) は前の曲を鳴らす。
	//-------------------------------------------------------------------------
	private void bgm_stop(gameSystem.GameLib app)
	{
		snd_stop(app, Slb.AudioTable.CH_BGM);
	}

	//-------------------------------------------------------------------------
	// スクリプト・移動コマンドからの音要求
	// ch 0 は BGM (scr_bgm_req_flg で見張られる方)、それ以外は効果音のチャンネル。
	//-------------------------------------------------------------------------
	private void scr_snd_req(gameSystem.GameLib app, int ch, int no)
	{
		if (ch == Slb.AudioTable.CH_BGM)
		{
			bgm_req(app, no);
		}
		else
		{
			snd_req_sub(app, no, ch);
		}
	}

	//-------------------------------------------------------------------------
	// 振動要求
	// vib_cnt が残っている間 vib_ctrl が毎フレーム Handheld.Vibrate を呼ぶ。1 回分を積む。
	//-------------------------------------------------------------------------
	private void vib_set()
	{
		gameLibWork.vib_cnt = 1;
	}
}
