/*
 * List helpers using a shared Random: an in-place Fisher–Yates shuffle and a uniform pick of one
 * element.
 */
using System.Collections.Generic;
using System;

namespace Scopa.Logic
{
	public static class ListExtension
	{
		static readonly Random globalRandom = new Random();

		public static void Shuffle<T>(this IList<T> list, Random random = null)
		{
			if (random == null)
				random = globalRandom;

			int n = list.Count;
			// Lists of zero or one element are left unchanged.
			while (n > 1)
			{
				int k = random.Next(n);
				n--;
				T temp = list[k];
				list[k] = list[n];
				list[n] = temp;
			}
		}

		public static T Random<T>(this IList<T> list)
		{
			return list[globalRandom.Next(list.Count)];
		}
	}
}
