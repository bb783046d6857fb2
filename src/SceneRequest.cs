using UnityEngine;

namespace SRPG
{
	// A scene load that waits to be activated: it is held at 90% until ActivateScene.
	public class SceneRequest
	{
		private AsyncOperation mOp;

		public SceneRequest(AsyncOperation op)
		{
			mOp = op;
			mOp.allowSceneActivation = false;
		}

		public bool canBeActivated
		{
			get { return mOp.progress >= 0.9f; }
		}

		public bool isDone
		{
			get { return mOp.isDone; }
		}

		public float progress
		{
			get { return mOp.progress; }
		}

		public void ActivateScene()
		{
			mOp.allowSceneActivation = true;
		}
	}
}
