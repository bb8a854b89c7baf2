/*
 * Score of one game for two teams. OverwriteList makes protobuf-net replace the constructor's
 * two-slot arrays instead of appending to them.
 */
using System;
using Newtonsoft.Json;
using ProtoBuf;
using VelteVio.Rules;

namespace Scopa.Logic {
	[Serializable]
	[ProtoContract]
	public class GameScore : IGameScore, IProtoSerializable {
		[JsonIgnore]
		[ProtoMember(1, OverwriteList = true)]
		public TeamScore[] teamScores;

		[ProtoMember(2, OverwriteList = true)]
		public int[] TotalScores { get; set; }


		public GameScore() {
			teamScores = new TeamScore[2];
			TotalScores = new int[2];
		}						  
	}
}
