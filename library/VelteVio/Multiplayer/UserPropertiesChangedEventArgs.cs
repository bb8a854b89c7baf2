/*
 * Event data pairing a user before and after a change with the names of the changed properties,
 * all freely settable.
 */
using System;
using System.Collections.Generic;
using VelteVio.Foundation.RandomExtensions;
using VelteVio.Foundation;

namespace VelteVio.Multiplayer
{
    public class UserPropertiesChangedEventArgs : EventArgs
    {
        public User OldUser { get; set; }
        public User NewUser { get; set; }
        public List<string> PropertiesChanged { get; set; }
    }
}
