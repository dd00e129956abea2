// Stand-in for iTween (the tweening asset): no tween runs; MoveTo/ScaleTo/ColorTo apply the end value at once.
using System.Collections;
using UnityEngine;

public class iTween
{
	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		// An odd trailing argument is silently dropped in this stub, while iTween's Hash logs an
		// error and returns null.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			h[args[i]] = args[i + 1];
		}
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Vector3 p = target.transform.position;
		if (args.ContainsKey("x")) p.x = System.Convert.ToSingle(args["x"]);
		if (args.ContainsKey("y")) p.y = System.Convert.ToSingle(args["y"]);
		if (args.ContainsKey("z")) p.z = System.Convert.ToSingle(args["z"]);
		target.transform.position = p;
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Vector3 s = target.transform.localScale;
		if (args.ContainsKey("x")) s.x = System.Convert.ToSingle(args["x"]);
		if (args.ContainsKey("y")) s.y = System.Convert.ToSingle(args["y"]);
		if (args.ContainsKey("z")) s.z = System.Convert.ToSingle(args["z"]);
		target.transform.localScale = s;
	}

	public static void ColorTo(GameObject target, Hashtable args)
	{
		GUITexture tex = target.GetComponent<GUITexture>();
		if (tex != null && args.ContainsKey("color"))
		{
			tex.color = (Color)args["color"];
		}
	}
}
