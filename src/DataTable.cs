/*
 * Holds column names and their rows. AddRow pairs values by position, so values[0] is stored under
 * Columns[0].
 */
using System;
using System.Collections.Generic;

public class DataTable {
    public DataTable () {
        Columns = new List<string>();
        Rows = new List<DataRow>();
    }

    public List<string> Columns { get; set; }
    public List<DataRow> Rows { get; set; }

    public DataRow this[int row] {
        get {
            return this.Rows[row];
        }
    }

    public void AddRow (object[] values) {
        // A length mismatch throws before any row is built, so a failed call adds nothing to Rows.
        if (values.Length != Columns.Count) {
            throw new IndexOutOfRangeException("The number of values in the row must match the number of column");
        }

        DataRow dataRow = new DataRow();

        for (int i = 0; i < values.Length; i++) {
            dataRow[this.Columns[i]] = values[i];
        }

        Rows.Add(dataRow);
    }
}
