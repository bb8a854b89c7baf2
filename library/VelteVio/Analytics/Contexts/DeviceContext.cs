/*
 * Context named "device" holding the device id, model, OS name and version, and language. Validate
 * checks only id and model, then runs the OnValidate hook, so the OS fields and language may be
 * null or empty.
 */
namespace VelteVio.Analytics.Contexts
{
    public class DeviceContext : IAnalyticsContext
    {
        public readonly string id;
        public readonly string model;
        public readonly string os_name;
        public readonly string os_version;
        private string _lang;

        public DeviceContext(string deviceId, string deviceModel, string osName, string osVersion, string language)
        {
            this.id = deviceId;
            this.model = deviceModel;
            this.os_name = osName;
            this.os_version = osVersion;
            this._lang = language;
        }

        public virtual string ctx_name
        {
            get { return "device"; }
        }

        /// <summary>
        /// Virtual, so a subclass can return a language other than the constructor value.
        /// </summary>
        public virtual string lang
        {
            get { return _lang; }
        }

        /// <summary>
        /// Checks run in order, so with both id and model empty only "id" is reported.
        /// </summary>
        public void Validate()
        {
            if (string.IsNullOrEmpty(id))
                throw new AnalyticsValidationException("id");
            if (string.IsNullOrEmpty(model))
                throw new AnalyticsValidationException("model");
            OnValidate();
        }

        protected virtual void OnValidate()
        {
        }
    }
}
