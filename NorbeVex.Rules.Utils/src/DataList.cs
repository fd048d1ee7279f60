/*
 * Holds a table of rows, each a DataDictionary, and reads it through a single cursor, like a data
 * reader. MoveFirst parks the cursor before the first row, and Read advances it and reports
 * whether a row is there. The string indexer reads or writes a column of whichever row the cursor
 * is on. Writing is NewRow followed by indexer sets; reading is MoveFirst followed by a Read loop.
 */
using System.Collections.Generic;

namespace NorbeVex.Rules.Utils
{
    public class DataList
    {
        /// <summary>
        /// -1 means before the first row; any value at or past Count means past the end.
        /// </summary>
        private int CurrentRowNo;

        private List<DataDictionary> Items = new List<DataDictionary>();

        public List<string> Columns = new List<string>();

        public DataList(params string[] columnNames)
        {
            Columns.AddRange(columnNames);
            MoveFirst();
        }

        public DataList(IEnumerable<string> cols)
        {
            Columns.AddRange(cols);
            MoveFirst();
        }

        public int Count
        {
            get { return Items.Count; }
        }


        /// <summary>
        /// Moves the cursor to the new row, wherever the cursor was.
        /// </summary>
        public DataDictionary NewRow()
        {
            // The new row's index is the count before adding, e.g. 2 when two rows exist.
            CurrentRowNo = Items.Count;
            var dd = new DataDictionary();

            Items.Add(dd);

            return dd;
        }

        public void AddAsStringList(string key, string value)
        {
            var obj = this[key];

            if (obj == null)
            {
                obj = new StringList();
                this[key] = obj;
            }

            // If the column already holds a non-StringList value, nothing is added.
            if (obj is StringList)
            {
                ((StringList)obj).Add(value);
            }
        }

        public DataDictionary CurrentRow
        {
            get
            {
                try
                {
                    return Items[CurrentRowNo];
                }
                catch
                {
                    // An out-of-range cursor, including -1 before the first Read, gives null
                    // instead of throwing.
                    return null;
                }
            }
        }

        public object this[string name]
        {
            get
            {
                try
                {
                    return Items[CurrentRowNo][name];
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                // Needs a current row: with the cursor at -1 or past the end, the list index
                // throws ArgumentOutOfRangeException.
                Items[CurrentRowNo][name] = value;
            }
        }

        public bool Read()
        {
            CurrentRowNo++;

            // The cursor stays advanced after a false return; with 3 rows it visits 0, 1 and 2,
            // then reaches 3 and fails, so call MoveFirst before reading again.
            if (CurrentRowNo >= Items.Count)
            {
                return false;
            }
            return true;
        }

        public void MoveFirst()
        {
            CurrentRowNo = -1;
        }

        /// <summary>
        /// Converts the datalist to List with the displayNameColumn data.
        /// </summary>
        /// <param name="columnName">The name of the data column to be preserved in list</param>
        /// <returns>The List containing the datalistvalue for the particular column</returns>
        public List<object> ToList(string columnName)
        {
            // Rewinds first and leaves the cursor past the last row, so any earlier position is
            // lost.
            MoveFirst();
            List<object> list = new List<object>();
            while (Read())
            {
                list.Add(this[columnName]);
            }
            return list;
        }

    }

}
