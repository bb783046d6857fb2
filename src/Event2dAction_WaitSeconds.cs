/*
 * Pauses an event script: OnActivate loads mTimer from WaitSeconds, then each Update subtracts the
 * frame time until the countdown runs out.
 */
using UnityEngine;

namespace SRPG
{
	// 指定した秒数だけ処理を待機する
	[EventActionInfo("待機/秒数を指定(2D)", "指定した時間の間スクリプトの実行を停止します。", 0x555555, 0x444488)]
	public class Event2dAction_WaitSeconds : EventAction
	{
		private float mTimer;								// 終了タイマー

		// コンストラクタ
		public Event2dAction_WaitSeconds()
		{
		}

		public float WaitSeconds = 1f;                      // 待機する秒数

		public override void OnActivate()
		{
			// 待機時間で初期化
			this.mTimer = WaitSeconds;
		}

		public override void Update()
		{
			this.mTimer -= Time.deltaTime;          // 時間を減らす

			// 処理終了
			if (this.mTimer <= 0.0f)
			{
				// If WaitSeconds is zero or negative, the first Update already passes control on.
				this.ActivateNext();
				return;
			}
		}
	}
}
