/*
 * Holds a match's setup payload as optional binary and text parts, and renders them for logs,
 * showing the binary part as Base64.
 */
using System;
using System.Text;

namespace VelteVio.Multiplayer
{
    public class MatchInitializer
    {
        public byte[] BinaryContent
        {
            get;
            set;
        }

        public string TextContent
        {
            get;
            set;
        }

		public override string ToString()
		{
			var stb = new StringBuilder("[MatchInitializer: ");
			if (BinaryContent != null)
			{
				stb.AppendFormat("BinaryContent={0}", Convert.ToBase64String(BinaryContent));
			}
			// Null or empty text is left out entirely; for example, with both parts unset the
			// result is "[MatchInitializer: ]".
			if (!string.IsNullOrEmpty(TextContent))
			{
				stb.AppendFormat(", TextContent={0}]", TextContent);
			}
			else
			{
				stb.Append("]");
			}
			return stb.ToString();
		}
    }
}
