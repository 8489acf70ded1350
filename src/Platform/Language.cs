/*
 * Defines a fixed set of language and region identifiers.
 */
namespace Platform
{
    public enum Language
    {
        /// <summary>
        /// Values count up from 0 in declared order, so reordering members changes them.
        /// </summary>
        en_GB,
        en_US,
        fr_CA,
        fr_FR,
        es_LA,
        es_ES,
        de_DE,
        it_IT,
        nl_NL,
        pt_PT,
        ru_RU,
        ja_JA,
        zh_HS,
        zh_HT,
        ko_KO
    }
}
