/*
 * Base for the "game" context; Validate adds no checks of its own and leaves them all to the
 * subclass's OnValidate.
 */
namespace VelteVio.Analytics.Contexts
{
    public abstract class GameContext : IAnalyticsContext
    {
        protected GameContext() { }

        public virtual string ctx_name
        {
            get { return "game"; }
        }

        public void Validate()
        {
            OnValidate();
        }

        protected abstract void OnValidate();
    }
}
