/*
 * A string-keyed row whose indexer hides the Dictionary one, so reading a missing column gives
 * null instead of throwing, and writing either adds the column or overwrites it.
 */
using System.Collections.Generic;

public class DataRow : Dictionary<string,object> {
    public DataRow () {}

    public new object this[string column] {
        get {
            if (ContainsKey(column)) {
                return base[column];
            }
            return null;
        }
        set {
            if (ContainsKey(column)) {
                base[column] = value;
            }
            else {
                Add(column , value);
            }
        }
    }
}
