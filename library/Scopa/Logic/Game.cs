/*
 * Holds a game's GameState and MatchState and runs actions through validation, execution and undo.
 * Process validates an action, then pulls changes from the executor one at a time, applying each
 * one, raising GameStateChange and recording it before pulling the next. The changes of one action
 * are grouped into one history entry. Undo pops the newest entry and reverts its changes newest
 * first. The processing flag blocks a second call to Process while one is running, for instance
 * from an event handler.
 */
using System;
using System.Collections.Generic;
using VelteVio.Rules;

namespace Scopa.Logic
{
    public class Game : IGame
    {
        /// <summary>
        /// Raised, when subscribed, once per applied or undone change; isUndo tells which kind it
        /// is.
        /// </summary>
        public event EventHandler<GameStateChangedEventArgs> GameStateChange;

        public GameState GameState { get; private set; }
        public MatchState MatchState { get; private set; }
        public GameHistory GameHistory { get; private set; }
        private readonly IActionValidator actionValidator;
        private readonly IActionExecutor actionExecutor;
        private readonly IApplyExecutor applyExecutor;
        private readonly IUndoExecutor undoExecutor;
        /// <summary>
        /// Holds one entry per processed action; only the top entry is consulted for undo.
        /// </summary>
        private Stack<ExecutedAction> history = new Stack<ExecutedAction>();
        bool processing = false;

        private Game(GameState gState, MatchState mState, IActionValidator validator, IActionExecutor executor)
        {
            if (gState == null)
                throw new ArgumentNullException("gState");
            if (mState == null)
                throw new ArgumentNullException("mState");
            if (validator == null)
                throw new ArgumentNullException("validator");
            if (executor == null)
                throw new ArgumentNullException("executor");
            GameState = gState;
            MatchState = mState;
            GameHistory = new GameHistory(this);
            this.actionValidator = validator;
            this.actionExecutor = executor;
            this.applyExecutor = ApplyExecutor.GetApplyExecutor();
            this.undoExecutor = UndoExecutor.GetUndoExecutor();
        }

        //used in test to create the game from a state and a match
        public static Game CreateGameTest(GameState state, MatchState match)
        {
            return new Game(state, match, ActionValidator.GetValidator(), ActionExecutor.GetExecutor());
        }

        /// <summary>
        /// The copy gets a fresh validator, fresh executors and an empty history, so undo entries
        /// are not carried over.
        /// </summary>
        public Game Clone()
        {
            return LoadGame(
                    new GameState(this.GameState),
                    new MatchState(this.MatchState.GameMode, this.MatchState.numberOfPlayers, this.MatchState.Points)
                );
        }

        public ActionValidity Validate(GameAction action)
        {
            return action.Accept(actionValidator, this);
        }

        private void ApplyChange(IGameStateChange change)
        {
            change.Accept(applyExecutor, this);
        }

        private void UndoChange(IGameStateChange change)
        {
            change.Accept(undoExecutor, this.GameState);
        }

        /// <summary>
        /// Invalid actions throw InvalidOperationException, and the finally block clears the flag
        /// in either case. If the executor throws partway, changes already applied stay in place
        /// and no history entry is pushed.
        /// </summary>
        public void Process(GameAction action)
        {
            if (processing)
                throw new InvalidOperationException("Cannot call Process() recursively");
            try
            {
                processing = true;
                if (Validate(action) != ActionValidity.Ok)
                    throw new InvalidOperationException(
                        string.Format("Expecting a valid action, received {0} ({1})",
                                      Validate(action),
                                      action));
                ExecutedAction executed = new ExecutedAction();
                // The executor's iterators read state between yields, so each change must be
                // applied before the next one is requested; collecting them all first would break
                // that.
                foreach (IGameStateChange change in action.Accept(actionExecutor, this))
                {
                    Process(change, executed.changes);
                }
                executed.undoable = action.Undoable;
                history.Push(executed);

            }
            finally
            {
                processing = false;
            }
        }

        private void Process(IGameStateChange change, Stack<IGameStateChange> localHistory)
        {
            localHistory.Push(change);
            ApplyChange(change);
            OnGameStateChange(change, false);
        }

        /// <summary>
        /// Only the latest action counts, so a non-undoable action on top blocks undo of everything
        /// beneath it.
        /// </summary>
        public bool CanUndo()
        {
            return history.Count > 0 && history.Peek().undoable;
        }

        public void Undo()
        {
            if (!CanUndo())
                return;

            ExecutedAction executed = history.Pop();
            // Enumerating a Stack runs from the last item pushed to the first, so changes are
            // reverted in the reverse order of application.
            foreach (var change in executed.changes)
            {
                UndoChange(change);
                OnGameStateChange(change, true);
            }
        }

        protected void OnGameStateChange(IGameStateChange change, bool isUndo)
        {
            if (GameStateChange != null)
                GameStateChange(this, new GameStateChangedEventArgs(change, isUndo));
        }

        /// <summary>
        /// A card is visible to a player when it is on the table, in either scope pile, or in that
        /// player's own hand zone; the deck, the captured piles and other players' hands stay
        /// hidden.
        /// </summary>
        public bool IsCardVisible(int cardId, int playerId)
        {
            Card.CheckCardId(cardId);
            if (GameState.Table.Cards.Contains(cardId))
                return true;
            if (GameState.Scope0.Cards.Contains(cardId) || GameState.Scope1.Cards.Contains(cardId))
                return true;
            if (GameState.ZoneById(playerId).Cards.Contains(cardId))
                return true;
            return false;
        }

        public int GetCardZoneId(int cardId)
        {
            return GameState.GetCardZoneId(cardId);
        }

        public int GetCardZoneIndex(int cardId)
        {
            return GetCardZoneId(cardId);
        }

        /// <summary>
        /// Teams follow parity, so players 0 and 2 form team 0 in a four-player game.
        /// </summary>
        public int GetTeam(int playerId)
        {
            return playerId % 2;
        }

        public List<List<int>> GetPossibilities(int playedCardId)
        {
            return GameState.GetPossibilities(playedCardId);
        }


        public static Game CreateGame(GameInitializer initializer)
        {
            if (initializer == null)
                throw new ArgumentNullException("initializer");
            Random randomGenerator = new Random(initializer.RandomSeed);

            // -1 marks the first match, which picks a random starter; later matches take the next
            // player, so with four players a previous starter of 3 becomes 0. The initializer's
            // MatchState is updated in place.
            initializer.MatchState.startingPlayerId = initializer.MatchState.startingPlayerId == -1 ?
                randomGenerator.Next(initializer.MatchState.numberOfPlayers) //first match: random starting player
                : (initializer.MatchState.startingPlayerId + 1) % initializer.MatchState.numberOfPlayers; //next matches: homemade rotation

            GameState state = new GameState(initializer.MatchState.GameMode, initializer.MatchState.numberOfPlayers);
            state.StartingPlayer = state.Players[initializer.MatchState.startingPlayerId];
            // The same generator that picked the starter also shuffles the deck, so a given seed
            // reproduces both.
            ListExtension.Shuffle(state.Deck.Cards, randomGenerator);
            return new Game(state, initializer.MatchState, ActionValidator.GetValidator(), ActionExecutor.GetExecutor());
        }

        public static Game LoadGame(GameState gameState, MatchState matchState)
        {
            return new Game(gameState, matchState, ActionValidator.GetValidator(), ActionExecutor.GetExecutor());
        }
        
        public override string ToString()
        {
            return string.Format("[Game: GameState={0}, MatchState={1}]", GameState, MatchState);
        }

        /// <summary>
        /// changes holds one action's applied changes, pushed in order of application and
        /// enumerated newest first during undo.
        /// </summary>
        private class ExecutedAction
        {
            
            public bool undoable;
            public Stack<IGameStateChange> changes = new Stack<IGameStateChange>();
        }
    }
}
