// Stand-in for System.Data.SqlClient.SqlDataReader, for 008 (compiled into it off Windows only): reads the
// result sets that the SQL Server stand-in's command returned, columns by name (case-insensitive).
using System;
using System.Collections.Generic;

namespace Microsoft.Provisioning.Providers
{
    public class SqlDataReader
    {
        private readonly List<SqlServer.ResultSet> sets;
        private int set, row = -1;

        internal SqlDataReader(List<SqlServer.ResultSet> sets)
        {
            this.sets = sets;
        }

        public bool NextResult()
        {
            row = -1;
            return ++set < sets.Count;
        }

        public bool Read()
        {
            return set < sets.Count && ++row < sets[set].Rows.Count;
        }

        public object this[string name]
        {
            get
            {
                if (set >= sets.Count || row < 0 || row >= sets[set].Rows.Count)
                    throw new InvalidOperationException("Invalid attempt to read when no data is present.");
                int column = Array.FindIndex(sets[set].Columns, c => SqlServer.Same(c, name));
                if (column < 0) throw new IndexOutOfRangeException(name);
                return sets[set].Rows[row][column];
            }
        }
    }
}
