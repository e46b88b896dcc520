/*
 * Wraps items read from a data reader as a typed list with a count, an indexer and two ways to
 * iterate. The constructor passes the reader to AllDataParser.ReadData, which fills the list for
 * the requested page, reports the total row count and closes the reader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace GARNOLIA.DataBase
{
    public class AllDataItemsCollection<T> : IEnumerable, IEnumerator
    {
        System.Type _ItemType;
        int index = -1;

        internal AllDataItemsCollection(SqlDataReader reader, List<ListColumnBase> columns,
            out int totalItemsCount, int pageIndex, int itemsInPage)
        {
            _ItemType = typeof(T);

            Items = AllDataParser.ReadData<T>(reader, columns, out totalItemsCount, pageIndex, itemsInPage);
        }

        

        public List<T> Items
        {
            get;
            set;
        }

        public int Count
        {
            get
            {
                return Items.Count;
            }
        }


        public T this[int index]
        {
            get
            {
                return Items[index];
            }
        }


        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        #endregion

        #region IEnumerator Members

        /// <summary>
        /// Moves the collection's own cursor; after the last item it resets to -1 and returns
        /// false. An empty collection therefore returns false at once, and three items give indexes
        /// 0, 1, 2. GetEnumerator does not use this cursor.
        /// </summary>
        public bool MoveNext()
        {
            if (index == this.Count - 1)
            {
                Reset();
                return false;
            }
            index++;
            return true;
        }

        public void Reset()
        {
            index = -1;
        }

        public object Current
        {
            get { return this[index]; }
        }

        #endregion
    }
}
