/*
 * Exposes the current user's id, name, coins, experience, level, join timestamp and cluster id as
 * analytics context properties, reading them through a delegate on each access. Validation goes
 * through the sealed parameterless OnValidate, which rejects a null user or an empty id or name
 * before passing the user to the typed OnValidate hook. The constructor requires any subclass to
 * declare that typed hook itself.
 */
using System;
using VelteVio.Analytics;
using VelteVio.Analytics.Contexts;

namespace VelteVio.DataModel.Analytics
{
    public class UserContext<TUser> : UserContext where TUser: class, IUser
    {
        private readonly Func<TUser> getCurrentUser;
        private readonly IAnalyticsConfig Config;

        public UserContext(Func<TUser> user, IAnalyticsConfig config)
        {
            if (null == user)
                throw new ArgumentNullException("user");

            if (null == config)
                throw new ArgumentNullException("config");

            var type = this.GetType();
            // Only subclasses are checked; this exact generic type may keep the empty default
            // hook.
            if (typeof(UserContext<TUser>) != type)
            {
                var method = type.GetMethod("OnValidate", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic,
                    null, new Type[] { typeof(TUser) }, null);
                // The lookup also finds an inherited hook, so DeclaringType must equal the runtime
                // type: a class deriving from a subclass that already overrides the hook must
                // declare its own override too.
                if ((null == method) || (method.DeclaringType != type))
                    throw new AnalyticsConfigurationException(string.Format("Derived classes must override OnValidate({0})", typeof(TUser)));
            }

            this.getCurrentUser = user;
            this.Config = config;
        }

        /// <summary>
        /// Calls the delegate on every read, so two reads can return different user objects.
        /// </summary>
        protected TUser User { get { return getCurrentUser(); } }

        /// <summary>
        /// Sealed so that the null and empty checks run before any subclass hook.
        /// </summary>
        protected sealed override void OnValidate()
        {
            var u = getCurrentUser();
            if (null == u)
            {
                throw new AnalyticsValidationException("current user is null");
            }

            CheckNotEmpty(u.UserId, "UserId");
            CheckNotEmpty(u.Username, "Username");
            OnValidate(u);
        }

        protected virtual void OnValidate(TUser user)
        {
        }

        public virtual string user_id
        {
            get { return getCurrentUser().UserId; }
        }

        public virtual string user_name
        {
            get { return getCurrentUser().Username; }
        }

        public virtual long coins
        {
            get { return getCurrentUser().Coins; }
        }

        public virtual long exp
        {
            get { return getCurrentUser().Experience; }
        }

        public virtual int lvl
        {
            get { return getCurrentUser().Level; }
        }

        public virtual string join
        {
            get 
            { 
                var timestampFormat = Config.TimestampFormat;

                // A null or empty configured format falls back to a pattern with milliseconds and
                // a UTC offset.
                if (string.IsNullOrEmpty(timestampFormat))
                {
                    timestampFormat = "yyyy-MM-ddTHH:mm:ss.fffzzz";
                }

                return getCurrentUser().JoinDate.ToString(timestampFormat); 
            }
        }

        public virtual int cluster_id
        {
            get { return getCurrentUser().ClusterId; }
        }

        protected static void CheckNotEmpty(string value, string name)
        {
            if (string.IsNullOrEmpty(value))
                throw new AnalyticsValidationException(string.Format("{0} must not be empty", name));
        }
    }
}
