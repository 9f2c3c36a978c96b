/*
 * Strips from input every character outside the allowed set loaded from the allowedLetters
 * resource, optionally mapping emote characters to codes from emoteCodes first; Get and
 * RegexCleanNotAllowed both build the shared instance lazily.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

public class AllowedLetters
{
	class EmoteReplacerData
	{
		public string targetEmote;
		public string sourceEmote;
	}

	static private AllowedLetters instance = null;

	private string loadedFile;
	private Regex regex;

	private List<EmoteReplacerData> emoteReplacers;

	private AllowedLetters()
	{
		loadedFile = Resources.Load<TextAsset>("allowedLetters").text + " ";
		// Escapes the characters that act as syntax inside a character class: allowed text "ab-"
		// gives [^ ab\- ], which turns "a-c!" into "a-".
		string cleaned1 = loadedFile.Replace("\\","\\\\").Replace("-","\\-").Replace("]","\\]");
		string regexString = "[^" + " " + cleaned1 + "]";
		regex = new Regex(regexString);

		emoteReplacers = new List<EmoteReplacerData>();
		string[] emoteLines = Resources.Load<TextAsset>("emoteCodes").text.Replace("\r", string.Empty).Split('\n');

		for (int i = 0; i < emoteLines.Length; i++)
		{
			if (string.IsNullOrEmpty(emoteLines[i]))
			{
				continue;
			}

			// Text before the first '<' is the target, text after it the source.
			string[] emoteData = emoteLines[i].Split('<');

			emoteReplacers.Add(
				new EmoteReplacerData()
				{
					targetEmote = emoteData[0],
					sourceEmote = emoteData[1]
				});
		}
	}

	static public string Get
	{
		get
		{
			if (instance == null)
			{
				instance = new AllowedLetters();
			}

			return instance.loadedFile;
		}
	}

	static public string RegexCleanNotAllowed(string input, bool allowEmotes)
	{
		if (instance == null)
		{
			instance = new AllowedLetters();
		}

		if(allowEmotes)
		{
			foreach (EmoteReplacerData data in instance.emoteReplacers)
			{
				// Each text element of the source, such as a surrogate pair, is replaced by the
				// target on its own.
				TextElementEnumerator enumerator = StringInfo.GetTextElementEnumerator(data.sourceEmote);

				while (enumerator.MoveNext())
				{
					input = input.Replace(enumerator.GetTextElement(), data.targetEmote);
				}
			}
		}

		return instance.regex.Replace(input, string.Empty);
	}
}
