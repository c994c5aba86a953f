// Stand-in for the Tappx ads plugin (TappxManagerUnity, a component the scene holds) and the Locale helper
// that maps the system language to an ISO 3166 country code.
using System.Collections.Generic;
using UnityEngine;

public class TappxManagerUnity : MonoBehaviour
{
	public static TappxManagerUnity instance;
	public bool adsLoaded = true;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// This only logs and shows nothing, where the plugin would display an interstitial ad.
	/// </summary>
	public void interstitialShow()
	{
		Debug.Log("Tappx: interstitial shown");
	}
}

public static class Locale
{
	static readonly Dictionary<SystemLanguage, string> countries = new Dictionary<SystemLanguage, string> {
		{ SystemLanguage.Afrikaans, "ZA" }, { SystemLanguage.Arabic, "SA" }, { SystemLanguage.Basque, "ES" }, { SystemLanguage.Belarusian, "BY" },
		{ SystemLanguage.Bulgarian, "BG" }, { SystemLanguage.Catalan, "ES" }, { SystemLanguage.Chinese, "CN" }, { SystemLanguage.ChineseSimplified, "CN" },
		{ SystemLanguage.ChineseTraditional, "TW" }, { SystemLanguage.Czech, "CZ" }, { SystemLanguage.Danish, "DK" }, { SystemLanguage.Dutch, "NL" },
		{ SystemLanguage.English, "US" }, { SystemLanguage.Estonian, "EE" }, { SystemLanguage.Faroese, "FO" }, { SystemLanguage.Finnish, "FI" },
		{ SystemLanguage.French, "FR" }, { SystemLanguage.German, "DE" }, { SystemLanguage.Greek, "GR" }, { SystemLanguage.Hebrew, "IL" },
		{ SystemLanguage.Hungarian, "HU" }, { SystemLanguage.Icelandic, "IS" }, { SystemLanguage.Indonesian, "ID" }, { SystemLanguage.Italian, "IT" },
		{ SystemLanguage.Japanese, "JP" }, { SystemLanguage.Korean, "KR" }, { SystemLanguage.Latvian, "LV" }, { SystemLanguage.Lithuanian, "LT" },
		{ SystemLanguage.Norwegian, "NO" }, { SystemLanguage.Polish, "PL" }, { SystemLanguage.Portuguese, "PT" }, { SystemLanguage.Romanian, "RO" },
		{ SystemLanguage.Russian, "RU" }, { SystemLanguage.SerboCroatian, "RS" }, { SystemLanguage.Slovak, "SK" }, { SystemLanguage.Slovenian, "SI" },
		{ SystemLanguage.Spanish, "ES" }, { SystemLanguage.Swedish, "SE" }, { SystemLanguage.Thai, "TH" }, { SystemLanguage.Turkish, "TR" },
		{ SystemLanguage.Ukrainian, "UA" }, { SystemLanguage.Vietnamese, "VN" },
	};

	public static string ToCountryCode(SystemLanguage language)
	{
		string code;
		return countries.TryGetValue(language, out code) ? code : "";
	}
}
