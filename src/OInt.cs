/*
 * Wraps an int with implicit conversions both ways, so an OInt can stand wherever an int is used;
 * it prints as its value.
 */
namespace SRPG
{
	public struct OInt
	{
		private int mValue;

		public OInt(int value)
		{
			mValue = value;
		}

		public static implicit operator OInt(int v)
		{
			return new OInt(v);
		}

		public static implicit operator int(OInt v)
		{
			return v.mValue;
		}

		public override string ToString()
		{
			return mValue.ToString();
		}
	}
}
