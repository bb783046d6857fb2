using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace SRPG
{
	/// <summary>
	/// The sending side of multiplayer: the local player's inputs for its unit gather in a list
	/// and go to the room as one INPUT message every SEND_TURN_SEC, at an attack and at the end of
	/// the unit's action. Outside a room nothing is sent.
	/// </summary>
	public partial class SceneBattle : Scene
	{
		private static readonly JsonSerializerOptions MultiPlayJsonOptions = new JsonSerializerOptions { IncludeFields = true };

		private List<MultiPlayInput> mSendList = new List<MultiPlayInput>();
		private int mSendSequence;
		private List<MultiPlayRecvData> mRecvContinue = new List<MultiPlayRecvData>();
		private List<MultiPlayRecvData> mRecvBattle = new List<MultiPlayRecvData>();

		/// <summary>One multiplayer command (see EMultiPlayCommand) with its arguments.</summary>
		public class MultiPlayInput
		{
			public int b;
			public int t;
			public int c;
			public int u = -1;
			public string s;
			public string i;
			public int gx;
			public int gy;
			public int ul;
			public int d;
			public float x;
			public float z;
			public float r;

			// A known command on a cell of the map, naming a unit that exists or none.
			public bool IsValid(SceneBattle self)
			{
				return this.c > 0 && this.c < (int)EMultiPlayCommand.NUM && this.u >= -1 && this.u < self.mBattle.AllUnits.Count
					&& this.d >= 0 && self.mBattle.CurrentMap[this.gx, this.gy] != null;
			}
		}

		private bool IsInRoom
		{
			get { return this.mBattle.IsMultiPlay && PunMonoSingleton<MyPhoton>.Instance.IsMultiPlay; }
		}

		private byte[] CreateMultiPlayInputList(EMultiPlayRecvDataHeader header, int uid, List<MultiPlayInput> inputs)
		{
			MultiPlayRecvData data = new MultiPlayRecvData();
			data.h = (byte)header;
			data.b = this.mUnitStartCountTotal;
			data.sq = this.mSendSequence++;
			data.pid = PunMonoSingleton<MyPhoton>.Instance.GetMyPlayer().playerID;
			data.uid = uid;
			data.c = inputs.ConvertAll(m => m.c).ToArray();
			data.u = inputs.ConvertAll(m => m.u).ToArray();
			data.s = inputs.ConvertAll(m => m.s).ToArray();
			data.i = inputs.ConvertAll(m => m.i).ToArray();
			data.gx = inputs.ConvertAll(m => m.gx).ToArray();
			data.gy = inputs.ConvertAll(m => m.gy).ToArray();
			data.ul = inputs.ConvertAll(m => m.ul).ToArray();
			data.d = inputs.ConvertAll(m => m.d).ToArray();
			data.x = inputs.ConvertAll(m => m.x).ToArray();
			data.z = inputs.ConvertAll(m => m.z).ToArray();
			data.r = inputs.ConvertAll(m => m.r).ToArray();
			return Encoding.UTF8.GetBytes(JsonSerializer.Serialize(data, MultiPlayJsonOptions));
		}

		private void SendRoomMessage(EMultiPlayRecvDataHeader header, int uid, List<MultiPlayInput> inputs)
		{
			PunMonoSingleton<MyPhoton>.Instance.SendRoomMessage(true, this.CreateMultiPlayInputList(header, uid, inputs), MyPhoton.SEND_TYPE.Normal);
		}

		private void SendInput(EMultiPlayCommand command, int gx, int gy, int d)
		{
			if (!this.IsInRoom)
			{
				return;
			}
			MultiPlayInput input = new MultiPlayInput();
			input.c = (int)command;
			input.gx = gx;
			input.gy = gy;
			input.d = d;
			this.mSendList.Add(input);
		}

		private void SendInputMoveStart(Unit unit)
		{
			this.SendInput(EMultiPlayCommand.MOVE_START, unit.x, unit.y, (int)unit.Direction);
		}

		// The unit's place on its way; a route point with nothing sent after it is moved on.
		private void SendInputMove(Unit unit, TacticsUnitController controller)
		{
			if (!this.IsInRoom)
			{
				return;
			}
			if (this.mSendList.Count == 0 || this.mSendList[this.mSendList.Count - 1].c != (int)EMultiPlayCommand.ROUTE_POINT)
			{
				this.SendInput(EMultiPlayCommand.ROUTE_POINT, unit.x, unit.y, (int)unit.Direction);
			}
			MultiPlayInput input = this.mSendList[this.mSendList.Count - 1];
			input.x = controller.transform.position.x;
			input.z = controller.transform.position.z;
			input.r = controller.transform.eulerAngles.y;
		}

		private void SendInputMoveEnd(Unit unit, bool cancel)
		{
			this.SendInput(cancel ? EMultiPlayCommand.MOVE_CANCEL : EMultiPlayCommand.MOVE_END, unit.x, unit.y, (int)unit.Direction);
		}

		// A cell is sent when it differs from the last one sent in this message.
		private void SendInputGridXY(Unit unit, int x, int y, EUnitDirection dir)
		{
			MultiPlayInput last = this.mSendList.FindLast(m => m.c == (int)EMultiPlayCommand.GRID_XY);
			if (last == null || last.gx != x || last.gy != y || last.d != (int)dir)
			{
				this.SendInput(EMultiPlayCommand.GRID_XY, x, y, (int)dir);
			}
		}

		private void SendInputGridEvent(Unit unit)
		{
			this.SendInput(EMultiPlayCommand.GRID_EVENT, unit.x, unit.y, (int)unit.Direction);
		}

		private void SendInputUnitEnd(Unit unit, EUnitDirection dir)
		{
			this.SendInput(EMultiPlayCommand.UNIT_END, unit.x, unit.y, (int)dir);
		}

		// ENTRY_BATTLE carries the command in d, the target cell in gx and gy, the skill in s.
		private void SendInputEntryBattle(EBattleCommand command, Unit unit, SkillData skill, int x, int y)
		{
			this.SendInput(EMultiPlayCommand.ENTRY_BATTLE, x, y, (int)command);
			if (this.IsInRoom)
			{
				this.mSendList[this.mSendList.Count - 1].s = skill.SkillParam.iname;
				this.SendInputFlush();
			}
		}

		/// <summary>Sends the gathered inputs of the current unit.</summary>
		private void SendInputFlush()
		{
			if (!this.IsInRoom || this.mSendList.Count == 0)
			{
				return;
			}
			this.SendRoomMessage(EMultiPlayRecvDataHeader.INPUT, this.mBattle.AllUnits.IndexOf(this.mBattle.CurrentUnit), this.mSendList);
			this.mSendList.Clear();
		}

		/// <summary>Every unit's cell and HP, for the others to compare with theirs.</summary>
		private void SendCheckMultiPlay()
		{
			if (!this.IsInRoom)
			{
				return;
			}
			List<MultiPlayInput> inputs = new List<MultiPlayInput>();
			foreach (Unit unit in this.mBattle.Units)
			{
				MultiPlayInput input = new MultiPlayInput();
				input.u = unit.CurrentStatus.param.hp;
				input.gx = unit.x;
				input.gy = unit.y;
				inputs.Add(input);
			}
			this.SendRoomMessage(EMultiPlayRecvDataHeader.CHECK, 0, inputs);
		}

		private void SendIgnoreMyDisconnect()
		{
			if (this.IsInRoom)
			{
				this.SendRoomMessage(EMultiPlayRecvDataHeader.IGNORE_MY_DISCONNECT, 0, new List<MultiPlayInput>());
			}
		}

		private void EndMultiPlayer()
		{
			this.SendInputFlush();
			foreach (MultiPlayerUnit mpu in this.mMultiPlayerUnits)
			{
				mpu.End(this);
			}
		}

		private void ResetCheckData()
		{
		}

		private void CleanUpMultiPlay()
		{
			this.mSendList.Clear();
			this.mRecvContinue.Clear();
			this.mRecvBattle.Clear();
			this.mMultiPlayerUnits.Clear();
		}
	}
}
