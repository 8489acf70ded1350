/*
 * Collapses a locale's regional language into a language group, so regional variants such as
 * British and American English share one group. A null locale, or a language with no case below,
 * gives LanguageGroup.None.
 */
namespace Platform {

public static class LocaleExtensions {

    public static LanguageGroup GetLanguageGroup(this ILocale locale) {
        if (locale == null) {
            return LanguageGroup.None;
        }

        switch (locale.GetLanguage()) {
            case Language.en_GB:
            case Language.en_US:
                return LanguageGroup.English;
            case Language.fr_FR:
            case Language.fr_CA:
                return LanguageGroup.French;
            case Language.es_ES:
            case Language.es_LA:
                return LanguageGroup.Spanish;
            case Language.de_DE:
                return LanguageGroup.German;
            case Language.it_IT:
                return LanguageGroup.Italian;
            case Language.nl_NL:
                return LanguageGroup.Dutch;
            case Language.pt_PT:
                return LanguageGroup.Portuguese;
            case Language.ru_RU:
                return LanguageGroup.Russian;
            case Language.ja_JA:
                return LanguageGroup.Japanese;
            // Simplified and traditional Chinese stay in separate groups, unlike the paired
            // English, French and Spanish variants above.
            case Language.zh_HS:
                return LanguageGroup.Chinese_S;
            case Language.zh_HT:
                return LanguageGroup.Chinese_T;
            case Language.ko_KO:
                return LanguageGroup.Korean;
            // Any Language value not listed above ends here, with the same None result as a null
            // locale.
            default:
                return LanguageGroup.None;
        }
    }
}
}
