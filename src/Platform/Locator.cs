/*
 * Hands out one shared logger and one shared locale, both created once with the class: the logger
 * writes to Unity's console and the locale reads the device language.
 */
namespace Platform {
    public static class Locator {
        private static readonly ILogger _logger = new LoggerNative();
        private static readonly ILocale _locale = new LocaleNative();

        public static ILocale Locale {
            get {
                return _locale;
            }
        }

        public static ILogger Logger {
            get {
                return _logger;
            }
        }
    }
}
