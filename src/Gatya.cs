/*
 * Holds the results of one gacha draw and the timing and layout state used to show them. A caller
 * builds an Object with Init, adds each Item through SetItemList, then calls StartAnimation and
 * polls endAnimation each frame. The getter ends the animation by itself once ANIME_TIME seconds
 * have passed, and EndAnimation can end it sooner. The result grid positions and the select cursor
 * both depend on the current item count, so they are only meaningful after every item has been
 * added.
 */
using System.Collections.Generic;
using UnityEngine;

/*
 * ガチャ演出オブジェクト
 */
namespace Gatya
{
	//==========================================================
	//	ガチャで出たもの 1 つ
	//==========================================================
	public class Item
	{
		public int Rarity;		// レア度 (表示用, 0..4)
		public int ItemID;		// 武器番号 / アイテム番号 (180 以上はアイテム)
		public string text;		// 入手メッセージ

		public Item(int rarity, int item_id)
		{
			Rarity = rarity;
			ItemID = item_id;
			// text starts empty rather than null, so it can be appended to or shown without a null
			// check.
			text = string.Empty;
		}
	}

	//==========================================================
	//	ガチャ演出
	//==========================================================
	public class Object
	{
		// 演出の長さ (秒)。EndAnimation で途中終了できる
		const float ANIME_TIME = 3.0f;
		// 結果一覧のマスの大きさ: 絵 96 幅, 行の間は中央の詳細窓 (y 205..425) をまたぐ
		const int RESULT_STEP_X = 96;
		/// <summary>
		/// Row offsets from cy: the upper row sits 230 above the centre and the lower row 110 below
		/// it.
		/// </summary>
		const int RESULT_OFS_Y0 = -230;
		const int RESULT_OFS_Y1 = 110;

		List<Item> item_list = new List<Item>();
		int pos_x;
		int pos_y;
		int ptn;
		bool anime_flg;
		bool end_flg;
		/// <summary>
		/// Time.time when StartAnimation ran; endAnimation measures elapsed seconds from it.
		/// </summary>
		float start_time;
		int sel;

		//----------------------------------------------------------
		//	作成 (x, y: 画面中央, no: 演出の絵番号)
		//----------------------------------------------------------
		public static Object Init(int x, int y, int no)
		{
			Object obj = new Object();
			obj.pos_x = x;
			obj.pos_y = y;
			obj.ptn = no;
			obj.anime_flg = false;
			obj.end_flg = false;
			obj.sel = 0;
			return obj;
		}

		//----------------------------------------------------------
		//	結果を 1 つ追加
		//----------------------------------------------------------
		public void SetItemList(Item item)
		{
			item_list.Add(item);
		}

		public List<Item> GetList()
		{
			return item_list;
		}

		//----------------------------------------------------------
		//	演出開始 / 終了
		//----------------------------------------------------------
		public void StartAnimation()
		{
			anime_flg = true;
			end_flg = false;
			start_time = Time.time;
		}

		public void EndAnimation()
		{
			anime_flg = false;
			end_flg = true;
		}

		// 演出が終わっていれば true (時間切れも含む)
		public bool endAnimation
		{
			get
			{
				// Only a running animation can time out. Before StartAnimation both flags are
				// false, so the getter returns false until StartAnimation or EndAnimation is
				// called.
				if (anime_flg && Time.time - start_time >= ANIME_TIME)
				{
					EndAnimation();
				}
				return end_flg;
			}
		}

		//----------------------------------------------------------
		//	結果一覧のカーソル (0..個数-1 に収める)
		//----------------------------------------------------------
		public int select
		{
			get { return sel; }
			set
			{
				// The upper clamp runs first. On an empty list sel becomes -1 and the lower clamp
				// then lifts it to 0; with 4 items, setting 9 gives 3.
				sel = value;
				if (sel >= item_list.Count) sel = item_list.Count - 1;
				if (sel < 0) sel = 0;
			}
		}

		//----------------------------------------------------------
		//	結果一覧の位置: 2 段, 上段に (個数+1)/2 個, 中央揃え。左上座標を返す
		//----------------------------------------------------------
		public int GetResultPosX(int idx, int cx)
		{
			int line = item_list.Count / 2 + (item_list.Count % 2);
			int num = line;
			int col = idx;
			if (idx >= line)
			{
				num = item_list.Count - line;
				col = idx - line;
			}
			// Centres each row. With 5 items, idx 0 gets cx - 3*96/2 = cx - 144, and idx 3 (second
			// row, num 2, col 0) gets cx - 96.
			return cx - num * RESULT_STEP_X / 2 + col * RESULT_STEP_X;
		}

		public int GetResultPosY(int idx, int cy)
		{
			int line = item_list.Count / 2 + (item_list.Count % 2);
			if (idx >= line)
			{
				return cy + RESULT_OFS_Y1;
			}
			return cy + RESULT_OFS_Y0;
		}

		//----------------------------------------------------------
		//	破棄
		//----------------------------------------------------------
		public void Destroy()
		{
			item_list.Clear();
			anime_flg = false;
			end_flg = true;
			sel = 0;
		}
	}
}
