/*
 * A w by h grid stored row by row in one array; get and set do not check bounds, so call isValid
 * first.
 */
namespace SRPG
{
	public class GridMap<T>
	{
		public readonly int w;
		public readonly int h;
		private T[] mData;

		public GridMap(int w, int h)
		{
			this.w = w;
			this.h = h;
			this.mData = new T[w * h];
		}

		public bool isValid(int x, int y)
		{
			return x >= 0 && y >= 0 && x < this.w && y < this.h;
		}

		public T get(int x, int y)
		{
			return this.mData[x + y * this.w];
		}

		public void set(int x, int y, T value)
		{
			this.mData[x + y * this.w] = value;
		}

		public void fill(T value)
		{
			for (int i = 0; i < this.mData.Length; i++)
			{
				this.mData[i] = value;
			}
		}
	}
}
