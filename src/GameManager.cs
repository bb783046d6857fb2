/*
 * Loads master and player data from JSON in Resources on first access and keeps them; Chapters
 * reads through MasterParam, so it triggers that load too.
 */
namespace SRPG
{
	using GR;
	using UnityEngine;

	public partial class GameManager : MonoSingleton<GameManager>
	{
		private MasterParam mMasterParam;
		private PlayerData mPlayer;

		public MasterParam MasterParam
		{
			get
			{
				if (this.mMasterParam == null)
				{
					this.mMasterParam = LoadData<MasterParam>("Data/MasterParam");
					// Init runs only on the access that loaded the data, not on later reads.
					this.mMasterParam.Init();
				}
				return this.mMasterParam;
			}
		}

		public PlayerData Player
		{
			get
			{
				if (this.mPlayer == null)
				{
					this.mPlayer = LoadData<PlayerData>("Data/PlayerData");
				}
				return this.mPlayer;
			}
		}

		public ChapterParam[] Chapters
		{
			get { return this.MasterParam.Chapters; }
		}

		public static GameManager GetInstanceDirect()
		{
			return InstanceDirect;
		}

		// Bit 0 of the tutorial flags marks the battle tutorial as done.
		public void RemoveBattleTutorial()
		{
			this.Player.TutorialFlags |= 1L;
		}

		private static T LoadData<T>(string path)
		{
			// Throws if the resource is missing, since Resources.Load then returns null and .text
			// is read from it.
			return JSONParser.parseJSONObject<T>(Resources.Load<TextAsset>(path).text);
		}
	}
}
