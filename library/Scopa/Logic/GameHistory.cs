/*
 * Keeps a running history of one game by listening to its GameStateChange event: cards each player
 * played, a stack of plays with what each took, a table snapshot per turn change, and a per-rank
 * toggle flag. SetUp builds empty collections at construction and again when an EndGame change
 * arrives, so the history covers only the current game. CurrentPlayerIndex gives seats relative to
 * the starting player and indexes playerHands.
 */
using System;
using System.Collections.Generic;
using VelteVio.Rules;

namespace Scopa.Logic
{
    public class SinglePlay
    {
        public int player;
        public int card;
        public List<int> takens;
    }


    public class GameHistory
    {
        private Game game;

        /// <summary>
        /// One table snapshot per turn change, in order.
        /// </summary>
        public List<List<int>> tables;

        /// <summary>
        /// Indexed by seat offset from the starting player; holds the cards that player played onto
        /// the table.
        /// </summary>
        public List<int>[] playerHands;

        public Stack<SinglePlay> PlayStack;

        /// <summary>
        /// Indexed by card rank, so ranks must fall in 0..9.
        /// </summary>
        public bool[] unpaired;

        public GameHistory(Game game)
        {
            this.game = game;
            SetUp();

            this.game.GameStateChange += UpdateHistory;
        }

        /// <summary>
        /// Example: starting Id 1, current Id 0, four players gives (0 - 1 + 4) % 4 = 3.
        /// </summary>
        public int CurrentPlayerIndex { get { return (game.GameState.CurrentPlayer.Id - game.GameState.StartingPlayer.Id + game.MatchState.numberOfPlayers) % game.MatchState.numberOfPlayers; } }

        ~GameHistory()
        {            
            game.GameStateChange -= UpdateHistory;
        }

        private void UpdateHistory(object sender, GameStateChangedEventArgs e)
        {
            if (e.GameStateChange is CardStateChange)
            {
                SinglePlay current = new SinglePlay();
                current.takens = new List<int>();
                if (e.GameStateChange is ScopaCardStateChange)
                {
                    ScopaCardStateChange change = e.GameStateChange as ScopaCardStateChange;
                    current.takens = new List<int>(change.takenCards);
                    // Taken ranks are toggled only when more than one card was taken, then the
                    // played card's rank is toggled. Example: playing a rank 7 that takes ranks 3
                    // and 4 flips entries 3, 4 and 7.
                    for (int i = 0; i < change.takenCards.Length && change.takenCards.Length > 1; i++)
                    {
                        int t = Card.Get(change.takenCards[i]).Rank;
                        unpaired[t] = !unpaired[t];
                    }
                    int p = Card.Get(change.affectedCards[0]).Rank;
                    unpaired[p] = !unpaired[p];
                }

                CardStateChange cardStateChange = e.GameStateChange as CardStateChange;
                // Only single-card moves onto the table that do not come from the deck count as
                // plays.
                if (cardStateChange.fromZone != (int)GameZone.Deck && cardStateChange.toZone == (int)GameZone.Table && cardStateChange.affectedCards.Length == 1)
                {
                    // The player index is read when the event fires, from the game's current
                    // player at that moment.
                    playerHands[CurrentPlayerIndex].Add(cardStateChange.affectedCards[0]);
                    current.player = CurrentPlayerIndex;
                    current.card = cardStateChange.affectedCards[0];
                    PlayStack.Push(current);
                }
            }
            else if (e.GameStateChange is TurnStateChange)
            {
                // Adds a copy of the table's cards after each turn change.
                tables.Add(new List<int>(game.GameState.Table.Cards));
            }
            else if (e.GameStateChange is EndGame)
            {
                SetUp();
            }
        }

        private void SetUp()
        {
            tables = new List<List<int>>();
            playerHands = new List<int>[game.MatchState.numberOfPlayers];
            PlayStack = new Stack<SinglePlay>(40);
            for(int i = 0; i < game.MatchState.numberOfPlayers; i++) { playerHands[i] = new List<int>(); }
            unpaired = new bool[10];
        }
    }
}
