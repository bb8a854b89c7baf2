/*
 * Holds a notification's title, message, payload, identifier, campaign and kind. Its constructors
 * accept the kind either as an enum value or as its name.
 */
using System;

namespace VelteVio.Notifications.Utils
{
	public class NotificationData
	{
		public string Title { get; set; }

		public string Message { get; set; }

		public string Data { get; set; }

		public string NotificationID { get; set; }

		public string Campaign { get; set; }

		public NotificationDataType Type { get; set; }

		public NotificationData ()
		{
		}

		/// <summary>
		/// Enum.Parse matches names case-sensitively: "OPEN_URL" gives OPEN_URL, and digit strings
		/// also parse, so "2" gives OPEN_URL. A value such as "open_url" or null throws; the
		/// exception is logged, and Type keeps NONE from the chained constructor.
		/// </summary>
		public NotificationData (string title, string message, string data, string type, string id, string campaign) : this(title, message, data, id, campaign, NotificationDataType.NONE)
		{
			try {
				Type = (NotificationDataType)System.Enum.Parse (typeof(NotificationDataType), type);
			} catch {
				System.Console.WriteLine ("Can't parse {0} in  NotificationData", type);
			}
		}

		/// <summary>
		/// Here the order is id, campaign, type; in the string overload, type comes before id.
		/// </summary>
		public NotificationData (string title, string message, string data, string id, string campaign, NotificationDataType type) : this()
		{
			Title = title;
			Message = message;
			Data = data;
			Type = type;
			NotificationID = id;
			Campaign = campaign;
		}
		public bool ShouldLocalizeExtraData(){
			// Only ACCEPT_REJECT returns true.
			return Type == NotificationDataType.ACCEPT_REJECT;
		}
		public override string ToString ()
		{
			return string.Format ("[NotificationData: Title={0}, Message={1}, Data={2}, Type={3},ID={4},Campaign={5} ]", Title, Message, Data, Type, NotificationID, Campaign);
		}
	}

}
