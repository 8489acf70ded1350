/*
 * Reads the device language from Unity and maps it onto the game's Language enum, falling back to
 * US English for any system language the table lacks. The system language is read again on every
 * call rather than cached.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Platform {
    public class LocaleNative : ILocale {

        private const Language FALLBACK_LANGUAGE = Language.en_US;

        /// <summary>
        /// Plain Chinese maps to simplified; English and Spanish map to the US and Spain variants,
        /// so en_GB, fr_CA and es_LA are never produced here.
        /// </summary>
        private static Dictionary<SystemLanguage, Language> languageMap = new Dictionary<SystemLanguage, Language> {
            {SystemLanguage.Chinese, Language.zh_HS},
            {SystemLanguage.Dutch, Language.nl_NL},
            {SystemLanguage.English, Language.en_US},
            {SystemLanguage.French, Language.fr_FR},
            {SystemLanguage.German, Language.de_DE},
            {SystemLanguage.Italian, Language.it_IT},
            {SystemLanguage.Japanese, Language.ja_JA},
            {SystemLanguage.Portuguese, Language.pt_PT},
            {SystemLanguage.Russian, Language.ru_RU},
            {SystemLanguage.Spanish, Language.es_ES},
            {SystemLanguage.ChineseSimplified, Language.zh_HS},
            {SystemLanguage.ChineseTraditional, Language.zh_HT},
        };

        public Language GetLanguage() {
            var systemLanguage = Application.systemLanguage;
            Language language;
            if (!languageMap.TryGetValue(systemLanguage, out language)) {
                language = FALLBACK_LANGUAGE;
            }
            return language;
        }
    }
}
