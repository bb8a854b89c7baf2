/*
 * Shares one Random across all callers behind a lock, offering a bounded integer and a random pick
 * from any sequence.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using VelteVio.Foundation.RandomExtensions;
using VelteVio.Foundation;

namespace VelteVio.Multiplayer
{
    static class Rng
    {
        static readonly Random rng = new Random();

        internal static int Next(int max)
        {
            lock (rng)
            {
                return rng.Next(max);
            }
        }

        internal static T Random<T>(IEnumerable<T> src)
        {
            lock(rng)
            {
                // The source is copied to a list inside the lock, so enumerating a large or slow
                // sequence keeps the lock held.
                return src.ToList().Random(rng.Next);
            }
        }
    }
}
