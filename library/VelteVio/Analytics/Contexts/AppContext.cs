/*
 * Context named "app" carrying the bundle id and version; Validate requires both to be non-empty
 * and then calls OnValidate for subclass checks.
 */
using System;

namespace VelteVio.Analytics.Contexts
{
    public class AppContext : IAnalyticsContext
    {
        public readonly string bundle;
        public readonly string v;

        public AppContext(string bundleId, string version)
        {
            this.bundle = bundleId;
            this.v = version;
        }

        public virtual string ctx_name
        {
            get { return "app"; }
        }

        public void Validate()
        {
            // The exception message is only the field name, "bundle" or "v".
            if (string.IsNullOrEmpty(bundle))
                throw new AnalyticsValidationException("bundle");
            if (string.IsNullOrEmpty(v))
                throw new AnalyticsValidationException("v");
            OnValidate();
        }

        protected virtual void OnValidate()
        {
        }
    }
}
