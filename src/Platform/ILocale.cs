namespace Platform {
    /// <summary>
    /// Tells which language the platform is set to.
    /// </summary>
    public interface ILocale {
        Language GetLanguage();
    }
}
