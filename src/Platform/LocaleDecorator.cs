/*
 * Wraps an ILocale, with LocaleNull used in its place when null is given, and logs each language
 * it returns.
 */
namespace Platform
{
	public class LocaleDecorator : ServiceDecorator<ILocale> ,ILocale
	{
		public LocaleDecorator (ILocale wrapped) : base (wrapped) { }

		override protected ILocale GetNullService ()
		{
			return new LocaleNull ();
		}

		public Language GetLanguage ()
		{
			Language result = wrapped.GetLanguage ();
			LogFormat ("Got Language '{0}'", result);
			return result;
		}
	}
}
