/*
 * Holds a match's settings and the scores of its finished games, and decides the match result from
 * them. The constructor checks the mode, player count and point limit, and Scopone mode forces
 * four players. GetMatchResult calls TotalScoreSums, which adds up each stored game's two
 * TotalScores, then compares the team totals against Points.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using ProtoBuf;
using VelteVio.Rules;

namespace Scopa.Logic {
	[Serializable]
	[ProtoContract]
	public class MatchState : IProtoSerializable {
		[ProtoMember(1)]
		public IList<GameScore> PreviousScore {
			get {
				return previousScore;
			}
			// Null becomes an empty list so TotalScoreSums and ToString can enumerate it.
			set {
				if (value == null) {
					previousScore = new List<GameScore> ();
				} else {
					previousScore = value;
				}
			}
		}

		[ProtoMember(2)]
		public GameMode GameMode { get; set; }
		
		[ProtoMember(3)]
		public int Points { get; set; }
		
		[ProtoMember(4)]
		public int numberOfPlayers = 0;

		[ProtoMember(5)]
		public MatchResult matchResult;

		[ProtoMember(6)]
		public int startingPlayerId;

		[ProtoMember(7)]
		public int currentTurn = 0;

		private IList<GameScore> previousScore = new List<GameScore> ();

	    public MatchState()
	    {
		}
    
        public MatchState(GameMode mode, int players, int points) {
			if (mode == null)
				throw new ArgumentNullException ("mode");
			if (players != 2 && players != 4)
				throw new ArgumentException ("players must be 2 or 4: " + players);
			if (points < 0)
				throw new ArgumentException ("points must be >= 0:" + points);
			this.GameMode = mode;
			Points = points;
			startingPlayerId = -1;
            if (this.GameMode.Scopone)
    			numberOfPlayers = 4;
			else
    			numberOfPlayers = players;
			matchResult = MatchResult.Unfinished;
			PreviousScore = new List<GameScore> ();
		}


		public MatchResult GetMatchResult() {
			int mainTeam = 0;
			int otherTeam = 1 - mainTeam;

			int[] scoreSums = TotalScoreSums ();
			var result = MatchResult.Unfinished;

			// one team has won
			if (scoreSums [mainTeam] >= Points && scoreSums [mainTeam] > scoreSums [otherTeam]) 
				return MatchResult.Won0;
			if (scoreSums [otherTeam] >= Points && scoreSums [otherTeam] > scoreSums [mainTeam])
				return MatchResult.Won1;
			// if the limit is 0, it means that the result does not matter
			if (Points == 0 && result.Equals(MatchResult.Unfinished))
				result = MatchResult.Draw;
			return result;
		}


		public int[] TotalScoreSums() {
			int[] sums = new int[2];
			foreach (GameScore score in PreviousScore) {
				// Assumes each stored score has at least two TotalScores entries, as the GameScore
				// constructor provides.
				sums [0] += score.TotalScores [0];
				sums [1] += score.TotalScores [1];
			}
			return sums;
		}										

		public override string ToString () {
			string s;
			if (PreviousScore != null) {
				s = "";
				int gameNumber = 1;
				foreach (GameScore score in PreviousScore) {
					s += "game " + gameNumber + ", team0: " + score.TotalScores [0] + ", team1: " + score.TotalScores [1];
					gameNumber++;
				}
				s = string.Format ("[{0}]", s);
			} else {
				s = "null";
			}
			return string.Format ("[MatchState: previousScore={0}]", s);
		}
	}												   

	/// <summary>
	/// Won0 and Won1 equal the winning team's index.
	/// </summary>
	public enum MatchResult : sbyte {
		Unfinished = -1,
		Won0 = 0,
		Won1 = 1,
		Draw = 2,
	}	
}
