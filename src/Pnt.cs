/*
 * 2D 座標
 */
namespace Pnt
{
	/// <summary>
	/// A mutable pair of integer coordinates whose fields stay publicly writable.
	/// </summary>
	public class Point2D
	{
		public int x;
		public int y;

		public Point2D(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
	}
}
