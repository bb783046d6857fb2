using System;
using System.Collections.Generic;
using System.Threading;
using SRPG;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace SRPG.Tests
{
	// The harness the battle scene tests share: a fresh engine, offline, the log captured into
	// mLog, the scene "Battle" loaded for a quest and driven by frames, taps and button clicks.
	public abstract class BattleTest : IDisposable
	{
		private readonly Action<LogType, string> mOldLog = EngineHost.Log;
		protected readonly List<string> mLog = new List<string>();
		protected SceneBattle mScene;

		protected BattleTest()
		{
			EngineHost.Reset();
			EngineHost.Log = delegate (LogType type, string message) { this.mLog.Add(message); };
			Network.Mode = Network.EConnectMode.Offline;
		}

		public virtual void Dispose()
		{
			EngineHost.Log = this.mOldLog;
		}

		protected BattleCore Battle
		{
			get { return this.mScene.Battle; }
		}

		// Loads the scene "Battle" for the quest and runs its first frame.
		protected void Load(string quest)
		{
			GlobalVars.SelectedQuestID = quest;
			SceneManager.LoadScene("Battle");
			this.Run(1);
			this.mScene = SceneBattle.Instance;
		}

		// Frames of 1/30 s; online, a short sleep after each lets the server answer.
		protected void Run(int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				EngineHost.RunFrame(1f / 30f);
				if (Network.Mode == Network.EConnectMode.Online)
					Thread.Sleep(5);
			}
		}

		protected void RunUntil(Func<bool> done, int limit = 900)
		{
			for (int i = 0; i < limit && !done(); i++)
				this.Run(1);
			Assert.True(done(), SceneBattle.Instance != null ? SceneBattle.Instance.StateName : SceneManager.GetActiveScene().name);
		}

		// A state of the scene, or "Home" once the scene that the exit goes to is loaded.
		protected bool Is(string state)
		{
			return state == "Home" ? SceneManager.GetActiveScene().name == "Home" : this.mScene.StateName == state;
		}

		protected virtual void RunUntil(string state)
		{
			this.RunUntil(state, 900);
		}

		protected void RunUntil(string state, int limit)
		{
			this.RunUntil(() => this.Is(state), limit);
		}

		protected Unit Unit(string name)
		{
			return this.Battle.Units.Find(u => u.UnitName == name && !u.IsDead);
		}

		protected TacticsUnitController Controller(Unit unit)
		{
			return TacticsUnitController.Instances.Find(c => c.Unit == unit);
		}

		protected IntVector2 Cell(Unit unit)
		{
			return this.mScene.CalcCoord(this.Controller(unit).transform.position);
		}

		protected void Drag(Vector2 from, Vector2 to, int frames)
		{
			EngineHost.SetPointer(from, true);
			this.Run(1);
			for (int i = 1; i <= frames; i++)
			{
				EngineHost.SetPointer(Vector2.Lerp(from, to, (float)i / frames), true);
				this.Run(1);
			}
			EngineHost.SetPointer(to, false);
			this.Run(1);
		}

		protected void Tap(Vector3 world)
		{
			Vector2 p = Camera.main.WorldToScreenPoint(world);
			this.Drag(p, p, 0);
		}

		// Clicks a uGUI button and lets the scene take it.
		protected void Click(string button)
		{
			Assert.True(EngineHost.ClickButton(button), button);
			this.Run(20);
		}

		protected void EndTurn(EUnitDirection dir)
		{
			this.Click("EndTurn");
			this.Tap(GameObject.Find("DirectionArrow_" + dir).transform.position);
		}
	}
}
