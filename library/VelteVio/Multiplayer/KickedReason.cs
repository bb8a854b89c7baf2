/*
 * Models kick reasons as shared objects keyed by an integer code, with four predefined reasons
 * registered in a static cache when the type is first used. New asks the cache for the code and
 * supplies a factory for a missing entry. Equality, hashing and both int conversions use only
 * Code. As a result, two instances with the same code count as equal even if their Reason text
 * differs.
 */
using System;
using System.Collections.Generic;
using VelteVio.Foundation;
using VelteVio.Foundation.DictionaryExtensions;

namespace VelteVio.Multiplayer
{
    public sealed class KickedReason : IEquatable<KickedReason>
    {
        public static readonly KickedReason None;
        public static readonly KickedReason Alone;
        public static readonly KickedReason RestartPaused;
        public static readonly KickedReason MySeatBecameEmpty;

        static readonly Dictionary<int,KickedReason> Cache;

        static KickedReason()
        {
            // Assigned first because each New call below reads the cache.
            Cache = new Dictionary<int, KickedReason>();

            None = New(0, "None");
            Alone = New(1, "Alone");
            RestartPaused = New(2, "RestartPaused");
            MySeatBecameEmpty = New(3, "MySeatBecameEmpty");
        }

        public readonly int Code;

        public readonly string Reason;

		private KickedReason(int code, string reason)
		{
            Code = code;

            // A null reason becomes empty text, so Reason is never null.
            Reason = reason ?? "";
        }

        public static KickedReason New(int code, string reason)
        {
            return Cache.Get(code, () => new KickedReason(code, reason));
        }

        #region IEquatable implementation

        public bool Equals(KickedReason other)
        {
            // Delegates to the overloaded ==, which handles nulls and compares codes.
            return this == other;
        }

        #endregion

        #region Base class method overrides

        public override bool Equals(object obj)
        {
            // A null or an object of another type becomes null through as, which yields false.
            return Equals(obj as KickedReason);
        }

        public override int GetHashCode()
        {
            // Hashing by Code matches == comparing by Code, so equal reasons always hash alike.
            return Code.GetHashCode();
        }

        #endregion

        #region Comparison operators
        public static bool operator == (KickedReason lhs, KickedReason rhs)
        {
            // Covers both the same instance and the case where both sides are null.
            if (ReferenceEquals(lhs, rhs))
            {
                return true;
            }

            if (ReferenceEquals(lhs, null) || ReferenceEquals(rhs, null))
            {
                return false;
            }

            return lhs.Code == rhs.Code;
        }

        public static bool operator != (KickedReason lhs, KickedReason rhs)
        {
            return !(lhs == rhs);
        }
        #endregion

        #region Implicit conversion operators
        public static implicit operator int (KickedReason kr)
        {
            // A null reason throws a NullReferenceException here.
            return kr.Code;
        }

        public static implicit operator KickedReason (int code)
        {
            // An unregistered code gets a fresh, uncached instance labelled "unknown". For
            // example, converting 7 twice gives two objects that still compare equal.
            return Cache.ContainsKey(code) ? Cache[code] : new KickedReason(code, "unknown");
        }
        #endregion

		public override string ToString()
		{
			return string.Format("[KickedReason: {0} ({1}]", Reason, Code);
		}
	}
}
