/*
 * Base class for event-script steps, driven by EventScript.Sequence.
 */
namespace SRPG
{
	// イベントスクリプトの1アクション
	public class EventAction
	{
		[System.NonSerialized]
		public EventScript.Sequence Sequence;      // 再生中のシーケンス

		// アクション開始時
		public virtual void OnActivate()
		{
		}

		// 毎フレーム
		public virtual void Update()
		{
		}

		// 次のアクションへ
		public void ActivateNext()
		{
			// Sequence is set only once the step is activated, so calling this before OnActivate
			// fails.
			this.Sequence.ActivateNext();
		}
	}
}
