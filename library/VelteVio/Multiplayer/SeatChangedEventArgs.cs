/*
 * Event data for a seat change, adding the seat number to the old and new Seat values held by the
 * base class.
 */
using VelteVio.Foundation;

namespace VelteVio.Multiplayer
{
    public class SeatChangedEventArgs : ValueChangedEventArgs<Seat>
    {
        public SeatChangedEventArgs(int seatNumber, Seat oldValue, Seat newValue) : base(oldValue, newValue)
        {
            SeatNumber = seatNumber;
        }

        
        #region Properties
        public int SeatNumber { get; private set; }
        #endregion

		public override string ToString()
		{
			// Only the seat number is printed; the old and new seats do not appear.
			return string.Format("[SeatChangedEventArgs: SeatNumber={0}]", SeatNumber);
		}
    }
}
