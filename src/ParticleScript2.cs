using System.Collections;
using UnityEngine;

/*
 * パーティクル発生 (シーンの Particle2 と Glb.Wk.touch_particle に付く)
 */
public class ParticleScript2 : MonoBehaviour
{
	// タッチ位置のパーティクル
	public void make_particle(int x, int y)
	{
	}

	// エフェクト "efe/efNNN" の発生
	public void make_particle2(string name, float x, float y, float z, float sx, float sy, float sz,
		float rot_y, float x_vec, Vector3 tag, Vector3 tag2, Vector3 base_pos, float vol,
		string par_name, int mode, bool mo_flg)
	{
		// 絵の無いエフェクトは長さ 0: 発生の遅れ (req_efe_delay 秒) の後に終わる
		if (Resources.Load(name) == null)
		{
			StartCoroutine(efe_end(Glb.Wk.game_system.req_efe_delay));
		}
	}

	// エフェクトの終わり: 数えている req_efe_idx から外す (0 になると efe_control がバッファを空ける)
	IEnumerator efe_end(float delay)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		if (Glb.Wk.game_system.req_efe_idx > 0)
		{
			Glb.Wk.game_system.req_efe_idx--;
		}
	}

	// 常駐エフェクト (メニュー背景) のオブジェクトを作る。
	// 呼び出し側は GetComponent<ParticleSystem>().Stop() と transform を使う。
	public GameObject particle_obj_req(string name)
	{
		GameObject obj = new GameObject(name);
		obj.AddComponent<ParticleSystem>();
		return obj;
	}
}
