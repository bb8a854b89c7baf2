/*
 * Base for the "user" context; Validate adds no checks of its own and leaves them all to the
 * subclass's OnValidate.
 */
namespace VelteVio.Analytics.Contexts
{
    public abstract class UserContext : IAnalyticsContext
    {
        protected UserContext() { }

        public virtual string ctx_name
        {
            get { return "user"; }
        }

        public void Validate()
        {
            OnValidate();
        }

        protected abstract void OnValidate();
    }
}
