using System.Collections.Generic;

/*
 * 画面エフェクト (TWIRL / VORTEX / VIGNETTE / SEPIA / BLOOM) の共通部分。
 * gameSystem.Twirl などはこのクラスを継承し、Reset でカメラのエフェクトを止める。
 */
public class ImageEffect
{
	// スクリプトで追加された画面エフェクト
	public static List<ImageEffect> _list = new List<ImageEffect>();

	// エフェクトを止める
	public virtual void Reset()
	{
	}

	// 全エフェクトを止めてリストを空にする
	public static void ResetImageEfeList()
	{
		for (int i = 0; i < _list.Count; i++)
		{
			if (_list[i] != null)
			{
				_list[i].Reset();
			}
		}
		_list.Clear();
	}
}
