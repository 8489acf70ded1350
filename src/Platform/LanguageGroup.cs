namespace Platform {
    /// <summary>
    /// A language without its region; LocaleExtensions.GetLanguageGroup maps each Language to one.
    /// </summary>
    public enum LanguageGroup {
        None,
        English,
        French,
        Spanish,
        German,
        Italian,
        Dutch,
        Portuguese,
        Russian,
        Japanese,
        Chinese_S,
        Chinese_T,
        Korean
    }
}
