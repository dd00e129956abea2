/*
 * Keeps one static list of screen effects added by script, advances them from the map draw each
 * frame, and switches them all off at once. Each subclass wraps one camera image-effect component:
 * Init enables it and Reset disables it, and Twirl and Vortex also set the angle back to 0. No
 * subclass overrides Update, so for them the per-frame call in Draw reaches only the empty base
 * body.
 */
using System.Collections.Generic;

/*
 * 画面エフェクト (スクリプトの TWIRL / VORTEX / VIGNETTE / SEPIA / BLOOM)
 */
public partial class gameSystem
{
	//==========================================================
	//	画面エフェクトの共通部分。
	//	gameSystem.Twirl などはこれを継承し, effect にカメラのエフェクトを持つ。
	//==========================================================
	public class ImageEffect
	{
		// スクリプトで追加された画面エフェクト
		public static List<ImageEffect> _list = new List<ImageEffect>();

		// スクリプトの数値 (msg_num) で設定する
		public virtual void Init(int[] num)
		{
		}

		// 1 フレーム分進める
		public virtual void Update()
		{
		}

		// エフェクトを止める
		public virtual void Reset()
		{
		}

		//----------------------------------------------------------
		//	マップ描画中に毎フレーム呼ばれる
		//----------------------------------------------------------
		public static void Draw()
		{
			for (int i = 0; i < _list.Count; i++)
			{
				// Null entries are skipped here and in ResetImageEfeList, so a slot in the list
				// may hold null.
				if (_list[i] != null)
				{
					_list[i].Update();
				}
			}
		}

		//----------------------------------------------------------
		//	全エフェクトを止めてリストを空にする
		//----------------------------------------------------------
		public static void ResetImageEfeList()
		{
			for (int i = 0; i < _list.Count; i++)
			{
				if (_list[i] != null)
				{
					_list[i].Reset();
				}
			}
			// Reset runs on every entry before Clear, because clearing first would leave the
			// camera effects enabled.
			_list.Clear();
		}
	}
	//==========================================================
	//	カメラの各エフェクト: Init で有効にし, Reset で止める
	//==========================================================
	public class Twirl : ImageEffect
	{
		public UnityStandardAssets.ImageEffects.Twirl effect;
		/// <summary>
		/// The numbers passed in are ignored; only the enabled flag changes. effect is a public
		/// field, and while it is null both Init and Reset do nothing.
		/// </summary>
		public override void Init(int[] num) { if (effect != null) effect.enabled = true; }
		public override void Reset() { if (effect != null) { effect.angle = 0f; effect.enabled = false; } }
	}

	public class Vortex : ImageEffect
	{
		public UnityStandardAssets.ImageEffects.Vortex effect;
		public override void Init(int[] num) { if (effect != null) effect.enabled = true; }
		public override void Reset() { if (effect != null) { effect.angle = 0f; effect.enabled = false; } }
	}

	public class Vignette : ImageEffect
	{
		public UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration effect;
		public override void Init(int[] num) { if (effect != null) effect.enabled = true; }
		public override void Reset() { if (effect != null) effect.enabled = false; }
	}

	public class SepiaTone : ImageEffect
	{
		public UnityStandardAssets.ImageEffects.SepiaTone effect;
		public override void Init(int[] num) { if (effect != null) effect.enabled = true; }
		public override void Reset() { if (effect != null) effect.enabled = false; }
	}

	public class Bloom : ImageEffect
	{
		public UnityStandardAssets.ImageEffects.Bloom effect;
		public override void Init(int[] num) { if (effect != null) effect.enabled = true; }
		public override void Reset() { if (effect != null) effect.enabled = false; }
	}
}
