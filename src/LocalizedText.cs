/*
 * Loads all texts into a dictionary on the first Get and answers every later call from it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SRPG
{
	/// <summary>Texts by key from Resources/Loc/english.json; args fill {0}, {1}, ...</summary>
	public static class LocalizedText
	{
		private static Dictionary<string, string> mTexts;

		public static string Get(string key, params object[] args)
		{
			if (mTexts == null)
			{
				mTexts = new Dictionary<string, string>();
				TextAsset asset = Resources.Load<TextAsset>("Loc/english");
				Json_Texts json = JsonUtility.FromJson<Json_Texts>(asset.text);
				foreach (Json_Text text in json.texts)
					mTexts[text.key] = text.text;
			}
			string value;
			if (!mTexts.TryGetValue(key, out value))
				return key;
			// Without args, the text is returned as it is, so a literal brace needs no escaping in
			// that case.
			return args.Length > 0 ? string.Format(value, args) : value;
		}

		public class Json_Text
		{
			public string key;
			public string text;
		}

		public class Json_Texts
		{
			public Json_Text[] texts;
		}
	}
}
