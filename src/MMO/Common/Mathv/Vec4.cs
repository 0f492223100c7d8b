/*
 * A mutable class of four floats, passed by reference, unlike Unity's Vector4.
 */
namespace MMO.Common.Mathv
{
	public class Vec4
	{
		public float x, y, z, w;
	}
}
