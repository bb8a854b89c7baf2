/*
 * Event data pairing a room before and after a change with the names of the changed properties,
 * all settable.
 */
using System;
using System.Collections.Generic;
using VelteVio.Foundation.RandomExtensions;
using VelteVio.Foundation;

namespace VelteVio.Multiplayer
{
    public class RoomPropertiesChangedEventArgs : EventArgs
    {
        public Room OldRoom { get; set; }
        public Room NewRoom { get; set; }
        public List<string> PropertiesChanged { get; set; }
    }
}
