// Stand-in for the absent DRARAVAN engine's ArrayTools: list helpers (an in-place shuffle).
using System;
using System.Collections.Generic;

namespace DRARAVAN.Collections
{
    /// <summary>
    /// Helpers for arrays and lists.
    /// </summary>
    public static class ArrayTools
    {
        /// <summary>Shuffles the list in place (Fisher-Yates), every order equally likely.</summary>
        public static void Randomize<T>(IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Random.Shared.Next(i + 1);
                T swap = list[i];
                list[i] = list[j];
                list[j] = swap;
            }
        }
    }
}
