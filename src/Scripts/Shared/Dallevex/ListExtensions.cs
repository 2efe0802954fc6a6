using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

namespace Dallevex.Generic
{
        public static class ListExtensions
        {
                //------------------------
                // Returns a random element from the list
                //------------------------
                public static T GetRandom<T>(this List<T> input)
                {
                        try
                        {
                                // The int overload's upper bound is exclusive, so any index is
                                // valid. An empty or null list ends in the UnityException.
                                int index = UnityEngine.Random.Range(0, input.Count);
                                return input[index];
                        }
                        catch
                        {
                                throw new UnityException("Could not get the random element from the collection");
                        }
                }

                /// <summary>
                /// Swap the item with the next one (higher index), and only the first equal
                /// occurrence moves. Nothing happens if it is absent or last.
                /// </summary>
                public static void MoveUp<T>(this List<T> list, T item)
                {
                        //Find the item index
                        int itemIndex = list.IndexOf(item);

                        //Item not in list
                        if (itemIndex == -1) return;

                        //Item is last one, so it can't be moved up
                        if (itemIndex > list.Count - 2) return;

                        //Copy the item
                        T nextItem = list[itemIndex];

                        //Remove it
                        list.RemoveAt(itemIndex);

                        //Insert in new index (It's the next index, so +1)
                        list.Insert(itemIndex + 1, nextItem);
                }

                /// <summary>
                /// Swap the item with the previous one (lower index), and only the first equal
                /// occurrence moves.
                /// </summary>
                public static void MoveDown<T>(this List<T> list, T item)
                {
                        //Find the item index
                        var itemIndex = list.IndexOf(item);

                        //Item not in list, or is the first one 
                        if (itemIndex < 1) return;

                        //Copy the item
                        var previousItem = list[itemIndex];

                        //Remove it
                        list.RemoveAt(itemIndex);
                        
                        //Insert in new index (It's the previous index, so -1)
                        list.Insert(itemIndex - 1, previousItem);
                }
        }
}
