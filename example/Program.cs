/*
 * Sets up one seeded two-player match, then loops until the game reports it has finished. Each
 * turn it asks the bot of the player whose turn it is for a move, prints it and hands it to the
 * game. At the end it prints the match's score totals.
 */
using System;
using System.Linq;
using Scopa.Bot;
using Scopa.Bot.MCTS;
using Scopa.Logic;

namespace Scopa.Example
{
    /// <summary>
    /// Two computer players, a random one and an IS-MCTS one, play one whole seeded game of Scopa.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            var match = new MatchState(new GameMode(), 2, 11);
            var game = Game.CreateGame(new GameInitializer { RandomSeed = 2024, MatchState = match });
            // StartGame gives the turn to the starting player; without it CurrentPlayer stays null
            // and the first read in the loop fails.
            game.Process(new StartGame());
            // The array index is the player id, so player 0 plays at random and player 1 searches.
            IBot[] bots = { new RandomCardBot(), new ISMCTSBot(20) };
            while (!game.GameState.FinishedGame)
            {
                int player = game.GameState.CurrentPlayer.Id;
                PlayCard move = bots[player].CalculateMove(player, game);
                Console.WriteLine("Player {0} ({1}) plays {2}, takes [{3}]", player, bots[player].GetType().Name,
                    Card.Get(move.PlayedCard), string.Join(", ", move.TakenCards.Select(Card.Get)));
                game.Process(move);
            }
            int[] scores = game.MatchState.TotalScoreSums();
            Console.WriteLine("Final scores: player 0 {0}, player 1 {1}", scores[0], scores[1]);
            return 0;
        }
    }
}
