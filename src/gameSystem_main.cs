using UnityEngine;

public partial class gameSystem
{
	// 動作中のゲームシステム
	public static gameSystem GSYS;

	// メニューの制御・描画・戻り関数
	public delegate void Delegate(GameLib app);

	// ガチャ演出オブジェクト
	Gatya.Object GatyaObject;
}
