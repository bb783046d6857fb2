namespace SRPG
{
	/// <summary>
	/// One state of an owner's state machine. The machine sets self before Begin, then calls
	/// Update every frame until it leaves the state with End.
	/// </summary>
	public class State<T>
	{
		public T self;

		public virtual void Begin(T self)
		{
		}

		public virtual void Update(T self)
		{
		}

		public virtual void End(T self)
		{
		}
	}
}
