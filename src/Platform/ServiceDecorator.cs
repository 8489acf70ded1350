/*
 * Base for service wrappers. It holds the wrapped service, or the subclass's null service when
 * none is given, plus a logger tagged with that instance's runtime type name.
 */
using Platform;

namespace Platform
{
	public abstract class ServiceDecorator<IService>
	{
		private readonly IService decoratedInstance;
		private readonly LoggerTagged logger;

		/// <summary>
		/// GetNullService is a virtual call made from the constructor, so an override runs before
		/// the subclass constructor body and must not rely on its fields.
		/// </summary>
		public ServiceDecorator ()
		{
			this.decoratedInstance = GetNullService ();
			this.logger = new LoggerTagged (decoratedInstance.GetType ().Name);
		}
		public ServiceDecorator (IService wrapped)
		{
			this.decoratedInstance = wrapped == null ? GetNullService () : wrapped;
			this.logger = new LoggerTagged (decoratedInstance.GetType ().Name);
		}

		protected IService wrapped {
			get { return decoratedInstance; }
		}
		abstract protected IService GetNullService ();

		protected void Log (string message)
		{
			logger.Log (message);
		}
		protected void LogFormat (string message, params object[] args)
		{
			logger.LogFormat (message, args);
		}
	}
}
