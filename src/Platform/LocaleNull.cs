/*
 * Holds a fixed language chosen at construction, defaulting to US English when none is given.
 */
namespace Platform {
    public class LocaleNull : ILocale {
        private Language language;

        public LocaleNull() {
            this.language = Language.en_US;
        }

        public LocaleNull(Language useLanguage) {
            this.language = useLanguage;
        }

        // ILocale implementation
        public Language GetLanguage() {
            return this.language;
        }
    }
}
