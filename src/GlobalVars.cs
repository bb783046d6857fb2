/*
 * Static values shared between scenes and screens; GlobalVar wraps a value with Set and Get and
 * converts to it implicitly.
 */
namespace SRPG
{
	using System.Collections.Generic;

	public static class GlobalVars
	{
		public static string SelectedQuestID;
		public static string SelectedFriendID;
		public static readonly GlobalVar<BattleCore.QuestResult> LastQuestResult = new GlobalVar<BattleCore.QuestResult>();
		public static readonly GlobalVar<string> SelectedSection = new GlobalVar<string>();
		public static readonly GlobalVar<string> SelectedChapter = new GlobalVar<string>();
		public static readonly GlobalVar<SupportData> SelectedSupport = new GlobalVar<SupportData>();
		public static EMultiPlayContinue SelectedMultiPlayContinue;
		public static List<int> SelectedMultiPlayerUnitIDs;
		public static BattleCore.Json_Battle MultiPlayBattleCont;

		public enum EMultiPlayContinue
		{
			PENDING,
			CONTINUE,
			CANCEL,
		}

		public class GlobalVar<T>
		{
			private T mValue;

			public void Set(T value)
			{
				this.mValue = value;
			}

			public T Get()
			{
				return this.mValue;
			}

			public static implicit operator T(GlobalVar<T> v)
			{
				// For example, string chapter = GlobalVars.SelectedChapter; gives the last value
				// Set, or null before any Set.
				return v.mValue;
			}
		}
	}
}
