/*
 * Snapshots another locale's language once at construction, so later changes in the wrapped locale
 * are never seen.
 */
namespace Platform {
public class LocaleStatic : ILocale {

    private readonly Language language;

    public LocaleStatic(ILocale wrapped) {
        this.language = wrapped.GetLanguage();
    }

    // ILocale implementation
    public Language GetLanguage() {
        return this.language;
    }
}
}
