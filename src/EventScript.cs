/*
 * Holds event sequences keyed by trigger number and plays the first one for a trigger that has not
 * yet run. OnStart marks that sequence as triggered and hands its actions to a new Sequence
 * object, which activates them one at a time. Each action moves play on by calling ActivateNext,
 * and Update ticks only the current one. ResetTriggers lets every sequence play again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SRPG
{
	// イベントスクリプト: トリガーごとのアクション列 (Resources/Events/<name>)
	public class EventScript : ScriptableObject
	{
		[System.Serializable]
		public class ScriptSequence
		{
			public int Trigger;
			public List<EventAction> Actions = new List<EventAction>();
			[System.NonSerialized]
			public bool Triggered;
		}

		public List<ScriptSequence> Sequences = new List<ScriptSequence>();

		// トリガーに合う未実行のシーケンスを再生する
		public Sequence OnStart(int trigger)
		{
			// With two sequences on one trigger, the first call plays the earlier one and the next
			// call plays the later one.
			ScriptSequence data = this.Sequences.Find(s => s.Trigger == trigger && !s.Triggered);
			if (data == null)
			{
				return null;
			}
			data.Triggered = true;
			Sequence seq = new GameObject(this.name).AddComponent<Sequence>();
			seq.Play(data.Actions);
			return seq;
		}

		public void ResetTriggers()
		{
			foreach (ScriptSequence s in this.Sequences)
			{
				s.Triggered = false;
			}
		}

		// アクションを順に実行する
		public class Sequence : MonoBehaviour
		{
			private List<EventAction> mActions;
			private int mIndex;

			public bool IsPlaying
			{
				get { return this.mActions != null && this.mIndex < this.mActions.Count; }
			}

			public EventAction Current
			{
				get { return this.IsPlaying ? this.mActions[this.mIndex] : null; }
			}

			public void Play(List<EventAction> actions)
			{
				this.mActions = actions;
				// Starting at -1 lets ActivateNext step to index 0; an empty list leaves IsPlaying
				// false at once.
				this.mIndex = -1;
				this.ActivateNext();
			}

			public void ActivateNext()
			{
				++this.mIndex;
				if (this.IsPlaying)
				{
					this.Current.Sequence = this;
					this.Current.OnActivate();
				}
			}

			private void Update()
			{
				EventAction action = this.Current;
				if (action != null)
				{
					action.Update();
				}
			}
		}
	}
}
