/*
 * Describes game state changes as small mutable records and routes each one to type-specific
 * handling through a visitor. Each change's Accept passes itself and the caller's state to the
 * visitor, so the static type of this picks the matching Visit overload. IGame exposes a
 * GameStateChange event whose args wrap one such change with an undo flag.
 */
using System;

using System.Collections.Generic;

namespace VelteVio.Rules {
	public sealed class GameStateChangedEventArgs : EventArgs {
		public readonly IGameStateChange GameStateChange;
		public readonly bool IsUndo;
		/// <summary>
		/// isUndo defaults to false when a caller omits it.
		/// </summary>
		public GameStateChangedEventArgs(IGameStateChange gameStateChange, bool isUndo = false) {
			GameStateChange = gameStateChange;
			IsUndo = isUndo;
		}
	}
	
	public class EndGame:IGameStateChange {
		public EndGame() { }
		
		private IGameScore gameScore;
		
		public IGameScore score {
			get { return gameScore; }
			set { gameScore = value; }
		}
		
		/// <summary>
		/// Because this is typed EndGame, the compiler binds Visit(EndGame, TState), and the state
		/// argument is passed through unchanged.
		/// </summary>
		public void Accept<TState>(IGameStateChangeVisitor<TState> visitor, TState state) {
			visitor.Visit(this, state);
		}
	}
	
	public class CardStateChange : IGameStateChange {
		
		public int[] affectedCards;
		
		public int fromZone;
		
		public int toZone;
		
		public CardStateChange() { }
		
		public void Accept<TState>(IGameStateChangeVisitor<TState> visitor, TState state) {
			visitor.Visit(this, state);
		}
	}
	
	public class TurnStateChange : IGameStateChange {
		
		public int previousPlayer;
		
		public int nextPlayer;
		
		public int previousPhase;
		
		public int nextPhase;
		
		public TurnStateChange() { }
		
		public void Accept<TState>(IGameStateChangeVisitor<TState> visitor, TState state) {
			visitor.Visit(this, state);
		}
	}
	
	public interface IGame
	{
		event EventHandler<GameStateChangedEventArgs> GameStateChange;
		
		bool IsCardVisible(int cardId, int playerId);
		
		int GetCardZoneId(int cardId);

		int GetCardZoneIndex(int cardId);

		int GetTeam(int playerId);
	}
	
	public interface IGameScore
	{
		int[] TotalScores {get; set;}
	}
	
	public interface IScore
	{
		IList<IGameScore> previousScore {get; set;}
	}
	
	public interface IGameStateChange
	{
		/// <summary>
		/// Each implementation here calls visitor.Visit(this, state), giving double dispatch: the
		/// runtime change type selects the Accept, and that Accept's static type selects the Visit
		/// overload.
		/// </summary>
		void Accept<TState>(IGameStateChangeVisitor<TState> visitor, TState state);
	}
	
	public interface IGameStateChangeVisitor<TState>
	{
		void Visit(CardStateChange change, TState state);

		void Visit(TurnStateChange change, TState state);
		
		void Visit(EndGame change, TState state);
	}
}
