using UnityEngine;
using System.Collections.Generic;

public static class TextManager
{
	// key -> text in each of languages (en, cn)
	static Dictionary<string, string[]> texts = new Dictionary<string, string[]>() {
		{"epic ability", new string[] {"Epic Ability", "史诗能力"}},
		{"level", new string[] {"Level", "等级"}},
		{"new animal", new string[] {"New Animal", "新动物"}},
		{"new skill", new string[] {"New Skill", "新技能"}},
		{"share feedback", new string[] {"Would you share your feedback with us?", "愿意和我们分享你的意见吗？"}}
	};

	internal static string GetText(string key)
	{
		return texts[key][(int)DataManager.language];
	}

	// Scene texts written in English get the language's text where the table knows them.
	internal static void TranslateStaticText(languages language)
	{
		foreach (TextMesh textMesh in Object.FindObjectsOfType<TextMesh>())
		{
			foreach (string[] text in texts.Values)
			{
				if (textMesh.text == text[0])
				{
					textMesh.text = text[(int)language];
				}
			}
		}
	}
}
