/*
 * Builds a new list with a separator item between neighbouring elements and leaves the source list
 * unchanged.
 */
using System.Collections.Generic;

namespace GARNOLIA.DataBase
{
    public static class Extensions
    {
        public static List<T> Join<T>(this List<T> list, T joinItem)
        {
            List<T> joinedList = new List<T>();
            // Example: [a, b, c] joined with x gives [a, x, b, x, c]. An empty input gives an
            // empty list.
            bool isFirst = true;
            foreach (T item in list)
            {
                if (!isFirst)
                {
                    joinedList.Add(joinItem);
                }
                else
                {
                    isFirst = false;
                }
                joinedList.Add(item);
            }

            return joinedList;
        }
    }
}
