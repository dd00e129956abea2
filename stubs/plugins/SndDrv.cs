// Stand-in for the sound driver (Slb.SndDrv / Slb.AudioTable): plays nothing, records what it is asked to play
// so the host can print it (SndDrv.bgm_no, SndDrv.se_no, SndDrv.log).
using System.Collections.Generic;

namespace Slb
{
	public class AudioTable
	{
		// Channel 0 is the music channel (snd_stop(app, 0) stops the music).
		public const int CH_BGM = 0;
	}

	public class SndDrv
	{
		// The last music number started (what a script remembers to play again).
		public static int last_snd_no = -1;

		// What is playing now: music number (-1 none), the last sound effect and its channel.
		public static int bgm_no = -1;
		public static int se_no = -1;
		public static int se_ch = -1;
		public static float[] vol = { 1.0f, 1.0f, 1.0f };

		// Every request in order: "bgm N", "se N ch C", "stop ch C".
		public static List<string> log = new List<string>();

		public static void bgm_req(int no)
		{
			bgm_no = no;
			last_snd_no = no;
			log.Add("bgm " + no);
		}

		public static void se_req(int no, int ch)
		{
			if (ch == AudioTable.CH_BGM)
			{
				bgm_req(no);
				return;
			}
			se_no = no;
			se_ch = ch;
			log.Add("se " + no + " ch " + ch);
		}

		public static void se_stop(int ch)
		{
			if (ch == AudioTable.CH_BGM)
			{
				bgm_no = -1;
			}
			else if (ch == se_ch)
			{
				se_no = -1;
				se_ch = -1;
			}
			log.Add("stop ch " + ch);
		}

		// A level below 0 leaves that channel unchanged.
		public static void vol_set(float v0, float v1, float v2)
		{
			if (v0 >= 0.0f) vol[0] = v0;
			if (v1 >= 0.0f) vol[1] = v1;
			if (v2 >= 0.0f) vol[2] = v2;
		}

		// Resumes the music after a jingle: nothing plays, so nothing to resume.
		public static void jingle_play_chk() { }

		// Once a frame.
		public static void snd_drv_ctrl() { }
	}
}
