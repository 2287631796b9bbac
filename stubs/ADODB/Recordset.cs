// Stand-in for the ADODB COM interop library (Microsoft ActiveX Data Objects), which no package
// registry serves and which cannot run here. It holds only what QSSession calls: a read-only
// recordset over the rows the POS host stand-in (stubs/POS) read from its database.
using System;
using System.Collections.Generic;

namespace ADODB
{
    public class Recordset
    {
        private readonly List<object[]> rows;
        private int position;

        public Recordset(List<object[]> rows)
        {
            this.rows = rows;
        }

        public bool EOF { get { return position >= rows.Count; } }

        public Fields Fields { get { return new Fields(rows[position]); } }

        public void MoveNext()
        {
            position++;
        }

        public void Close()
        {
            position = rows.Count;
        }
    }

    public class Fields
    {
        private readonly object[] row;

        public Fields(object[] row)
        {
            this.row = row;
        }

        public Field this[int index] { get { return new Field(row[index] ?? DBNull.Value); } }
    }

    public class Field
    {
        public Field(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }
}
