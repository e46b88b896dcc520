using System.Collections.Generic;

namespace GARNOLIA.DataBase
{
    public static class Extensions
    {
        public static List<T> Join<T>(this List<T> list, T joinItem)
        {
            List<T> joinedList = new List<T>();
            bool nFirst = true;
            foreach (T item in list)
            {
                if (!nFirst)
                {
                    joinedList.Add(joinItem);
                }
                else
                {
                    nFirst = false;
                }
                joinedList.Add(item);
            }

            return joinedList;
        }
    }
}
