/*
 * Keeps a value as a short, with implicit conversions from and to int.
 */
namespace SRPG
{
	public struct OShort
	{
		private short mValue;

		public OShort(int value)
		{
			// An unchecked cast keeps only the low 16 bits, so 40000 is stored as -25536.
			mValue = (short)value;
		}

		public static implicit operator OShort(int v)
		{
			return new OShort(v);
		}

		public static implicit operator int(OShort v)
		{
			return v.mValue;
		}

		public override string ToString()
		{
			return mValue.ToString();
		}
	}
}
