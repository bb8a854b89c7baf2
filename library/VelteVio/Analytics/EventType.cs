/*
 * Identity of an event as a type and action pair, used as a dictionary key by AnalyticsConfig and
 * copied into AnalyticsFullEvent. Equality compares both strings ordinally, and the == operator
 * also treats two nulls as equal.
 */
using System;

namespace VelteVio.Analytics
{
    public sealed class EventType : IEquatable<EventType>
    {
        public readonly string type;
        public readonly string action;

        public EventType(string type, string action)
        {
            // Null becomes empty, so equality and hashing never meet a null field, and a null and
            // an empty type compare equal.
            this.type = type ?? "";
            this.action = action ?? "";
        }

        public bool Equals(EventType other)
        {
            return other != null && other.type == this.type && other.action == this.action;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as EventType);
        }

        public override int GetHashCode()
        {
            // Shifting the type hash makes pairs such as ("a","b") and ("b","a") usually hash
            // differently.
            return (this.type.GetHashCode() << 7) ^ this.action.GetHashCode();
        }

        public static bool operator ==(EventType lhs, EventType rhs)
        {
            // Reference checks come first, so two nulls are equal and one null is unequal without
            // calling Equals.
            if (object.ReferenceEquals(lhs, rhs))
                return true;
            if (object.ReferenceEquals(lhs, null) || object.ReferenceEquals(rhs, null))
                return false;
            return lhs.Equals(rhs);
        }

        public static bool operator !=(EventType lhs, EventType rhs)
        {
            return !(lhs == rhs);
        }
    }
}
