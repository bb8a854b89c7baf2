/*
 * Optional coins and xp amounts attached to an event; both start as null.
 */
namespace VelteVio.Analytics
{
    public class TransactionInfo
    {
        public long? coins { get; set; }
        public long? xp { get; set; }

        public TransactionInfo()
        {
        }
    }
}
