/*
 * Stores, as an editor-created asset, a table of text entries with one string per language, plus a
 * font and scale override per language. Localize scans the entries in order for the first whose id
 * equals the requested id. It returns that entry's text for the language reported by
 * Locator.Locale. When no entry matches, or the matching text is null or empty, it returns the id
 * itself. GetFontOverride picks the override for the same current language and falls back to a
 * null font with scale 1.
 */
using System;
using UnityEngine;

namespace Platform
{
	[CreateAssetMenu]
	public class Localization : ScriptableObject
	{
		[Serializable]
		public struct Entry
		{
			[Multiline]
			public string id;

			[Multiline]
			public string en_US;

			[Multiline]
			public string en_GB;
			
			[Multiline]
			public string fr_CA;

			[Multiline]
			public string fr_FR;

			[Multiline]
			public string es_LA;

			[Multiline]
			public string es_ES;

			[Multiline]
			public string de_DE;

			[Multiline]
			public string it_IT;

			[Multiline]
			public string nl_NL;

			[Multiline]
			public string pt_PT;

			[Multiline]
			public string ru_RU;

			[Multiline]
			public string ja_JA;

			[Multiline]
			public string zh_HS;

			[Multiline]
			public string zh_HT;

			[Multiline]
			public string ko_KO;

			/// <summary>
			/// Every language text starts empty, so Localize returns the id until a translation is
			/// filled in.
			/// </summary>
			public Entry(string id)
			{
				this.id = id;
				en_US = string.Empty;
				en_GB = string.Empty;
				fr_CA = string.Empty;
				fr_FR = string.Empty;
				es_LA = string.Empty;
				es_ES = string.Empty;
				de_DE = string.Empty;
				it_IT = string.Empty;
				nl_NL = string.Empty;
				pt_PT = string.Empty;
				ru_RU = string.Empty;
				ja_JA = string.Empty;
				zh_HS = string.Empty;
				zh_HT = string.Empty;
				ko_KO = string.Empty;
			}

			/// <summary>
			/// The id parameter is not read. The text comes only from the field matching language,
			/// and a language without a case yields an empty string, which Localize turns into the
			/// id.
			/// </summary>
			public string GetLocalization(string id, Language language)
			{
				switch (language)
				{
					case Language.en_US: return en_US;
					case Language.en_GB: return en_GB;
					case Language.fr_CA: return fr_CA;
					case Language.fr_FR: return fr_FR;
					case Language.es_LA: return es_LA;
					case Language.es_ES: return es_ES;
					case Language.de_DE: return de_DE;
					case Language.it_IT: return it_IT;
					case Language.nl_NL: return nl_NL;
					case Language.pt_PT: return pt_PT;
					case Language.ru_RU: return ru_RU;
					case Language.ja_JA: return ja_JA;
					case Language.zh_HS: return zh_HS;
					case Language.zh_HT: return zh_HT;
					case Language.ko_KO: return ko_KO;
					default: return string.Empty;
				}
			}
		}

		[SerializeField]
		Entry[] database = new Entry[0];

		[Serializable]
		public struct FontOverride
		{
			public Font font;
			public float scaleFactor;

			public FontOverride(Font font, float scaleFactor)
			{
				this.font = font;
				this.scaleFactor = scaleFactor;
			}
			/// <summary>
			/// Returned by GetFontOverride for a language without a case: null font, scale factor
			/// 1.
			/// </summary>
			public static readonly FontOverride def = new FontOverride(null, 1f);
		}

		[Serializable]
		public struct FontMapping
		{
			public FontOverride en_US;
			public FontOverride en_GB;
			public FontOverride fr_CA;
			public FontOverride fr_FR;
			public FontOverride es_LA;
			public FontOverride es_ES;
			public FontOverride de_DE;
			public FontOverride it_IT;
			public FontOverride nl_NL;
			public FontOverride pt_PT;
			public FontOverride ru_RU;
			public FontOverride ja_JA;
			public FontOverride zh_HS;
			public FontOverride zh_HT;
			public FontOverride ko_KO;

			/// <summary>
			/// Gives all fifteen languages the same font and scale. def passes a null font and
			/// scale 1, and fontMapping starts from def.
			/// </summary>
			public FontMapping(Font defaultFont, float defaultScaleFactor)
			{
				en_US = new FontOverride(defaultFont, defaultScaleFactor);
				en_GB = new FontOverride(defaultFont, defaultScaleFactor);
				fr_CA = new FontOverride(defaultFont, defaultScaleFactor);
				fr_FR = new FontOverride(defaultFont, defaultScaleFactor);
				es_LA = new FontOverride(defaultFont, defaultScaleFactor);
				es_ES = new FontOverride(defaultFont, defaultScaleFactor);
				de_DE = new FontOverride(defaultFont, defaultScaleFactor);
				it_IT = new FontOverride(defaultFont, defaultScaleFactor);
				nl_NL = new FontOverride(defaultFont, defaultScaleFactor);
				pt_PT = new FontOverride(defaultFont, defaultScaleFactor);
				ru_RU = new FontOverride(defaultFont, defaultScaleFactor);
				ja_JA = new FontOverride(defaultFont, defaultScaleFactor);
				zh_HS = new FontOverride(defaultFont, defaultScaleFactor);
				zh_HT = new FontOverride(defaultFont, defaultScaleFactor);
				ko_KO = new FontOverride(defaultFont, defaultScaleFactor);
			}
			public static readonly FontMapping def = new FontMapping(null, 1f);
		}

		public FontMapping fontMapping = FontMapping.def;

		public string Localize(string id)
		{
			foreach (Entry entry in database)
			{
				// Ids are compared with ordinal string equality, so case and whitespace must match
				// exactly. For example, an entry with id "TITLE" whose de_DE text is empty returns
				// "TITLE" when the language is de_DE.
				if (entry.id == id)
				{
					string result = entry.GetLocalization(id, Locator.Locale.GetLanguage());
					if (result == null || result == string.Empty)
					{
						return id;
					}
					else
					{
						return result;
					}
				}
			}
			return id;
		}

		/// <summary>
		/// The current language is read on every call rather than cached, so a language change
		/// takes effect on the next call.
		/// </summary>
		public FontOverride GetFontOverride()
		{
			switch (Locator.Locale.GetLanguage())
			{
				case Language.en_US: return fontMapping.en_US;
				case Language.en_GB: return fontMapping.en_GB;
				case Language.fr_CA: return fontMapping.fr_CA;
				case Language.fr_FR: return fontMapping.fr_FR;
				case Language.es_LA: return fontMapping.es_LA;
				case Language.es_ES: return fontMapping.es_ES;
				case Language.de_DE: return fontMapping.de_DE;
				case Language.it_IT: return fontMapping.it_IT;
				case Language.nl_NL: return fontMapping.nl_NL;
				case Language.pt_PT: return fontMapping.pt_PT;
				case Language.ru_RU: return fontMapping.ru_RU;
				case Language.ja_JA: return fontMapping.ja_JA;
				case Language.zh_HS: return fontMapping.zh_HS;
				case Language.zh_HT: return fontMapping.zh_HT;
				case Language.ko_KO: return fontMapping.ko_KO;
				default: return FontOverride.def;
			}
		}
	}
}
