// Stands in for the game engine's coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float mSeconds;

		public WaitForSeconds(float seconds) { mSeconds = seconds; }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool mDone;
		internal float mProgress;

		public AsyncOperation() { allowSceneActivation = true; }

		public bool isDone { get { return mDone; } }
		public float progress { get { return mProgress; } }
		public bool allowSceneActivation { get; set; }
		public int priority { get; set; }

		internal void Finish()
		{
			mProgress = 1f;
			mDone = true;
		}
	}

	// Runs an iterator; a yielded IEnumerator runs nested on a stack until it ends.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour mOwner;
		internal IEnumerator mRoot;
		internal bool mDone;
		Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		object mWait;
		int mYieldFrame;
		double mUntil;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			mOwner = owner;
			mRoot = routine;
			mStack.Push(routine);
		}

		internal bool Ready(bool endOfFrame)
		{
			if (mWait is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame || Time.frameCount <= mYieldFrame)
				return false;
			if (mWait is WaitForSeconds)
				return Time.mTime + 1E-05 >= mUntil;
			if (mWait is Coroutine)
				return ((Coroutine)mWait).mDone;
			if (mWait is AsyncOperation)
				return ((AsyncOperation)mWait).isDone;
			return true;
		}

		internal void Step()
		{
			while (!mDone)
			{
				if (mStack.Count == 0)
				{
					mDone = true;
					return;
				}
				IEnumerator top = mStack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					mDone = true;
					return;
				}
				if (!more)
				{
					mStack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator)
				{
					mStack.Push((IEnumerator)y);
					continue;
				}
				mWait = y;
				mYieldFrame = Time.frameCount;
				if (y is WaitForSeconds)
					mUntil = Time.mTime + ((WaitForSeconds)y).mSeconds;
				return;
			}
		}
	}
}
