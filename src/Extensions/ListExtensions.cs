/*
 * Random helpers on IList that copy the list into an array first, so the caller's list is never
 * reordered or changed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Flutter.Extensions
{
    public static class ListExtensions
    {
        public static IList<T> Shuffle<T>(this IList<T> deckList)
        {
            // Store the old Deck in another temp array
            T[] newDeck = deckList.ToArray();

            // Randomize the deck list
            for (int i = 0; i < newDeck.Length; i++)
            {
                T tmp = newDeck[i];

                // r is drawn from the whole array, not just the unshuffled tail. For length 3,
                // position 0 can swap with 0, 1 or 2, and a swap with itself leaves the item in
                // place.
                int r = Random.Range(0, newDeck.Length);
                newDeck[i] = newDeck[r];
                newDeck[r] = tmp;
            }

            return newDeck.ToList();
        }


        public static T RandomItem<T>(this IList<T> itemList)
        {
            // An empty list returns default(T): null for references, 0 for numbers. This cannot be
            // told apart from a stored default value.
            if (itemList.Count == 0)
                return default(T);

            T[] normalList = itemList.ToArray();
            int randomIndex = Random.Range(0, normalList.Length);

            return normalList[randomIndex];
        }
    }
}
