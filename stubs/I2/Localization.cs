// Stand-in for I2 Localization: every term gives itself (the terms are the Spanish source texts); the current language is kept.
using System;
using System.Linq;
using UnityEngine;

namespace I2.Loc
{
	public static class ScriptLocalization
	{
		public static string Get(string term) { return term; }
		public static string Get(string term, bool FixForRTL) { return term; }
	}

	public static class LocalizationManager
	{
		static readonly string[] languages = { "Spanish", "English" };

		/// Kept in PlayerPrefs under "I2 Language" as I2 does; Spanish, the source language, until set.
		public static string CurrentLanguage
		{
			get { return PlayerPrefs.GetString("I2 Language", languages[0]); }
			set { PlayerPrefs.SetString("I2 Language", value); }
		}

		public static bool HasLanguage(string Language, bool AllowDiscartingRegion, bool Initialize)
		{
			return languages.Contains(Language, StringComparer.OrdinalIgnoreCase);
		}
	}
}
