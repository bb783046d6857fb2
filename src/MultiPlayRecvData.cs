namespace SRPG
{
	/// <summary>
	/// One room message of the battle: its header, the sender's unit start count and sequence,
	/// and per input one entry in each field's array.
	/// </summary>
	public class MultiPlayRecvData
	{
		public byte h;
		public int b;
		public int sq;
		public int pid;
		public int uid;
		public int[] c;
		public int[] u;
		public string[] s;
		public string[] i;
		public int[] gx;
		public int[] gy;
		public int[] ul;
		public int[] d;
		public float[] x;
		public float[] z;
		public float[] r;
	}
}
