namespace UI
{
    /// <summary>
    /// One row of a TableViewController; DataIndex is the row of _tableData it shows.
    /// </summary>
    public class TableViewCell<T> : ViewController
    {
        public int DataIndex { get; set; }

        /// <summary>
        /// セルに内容を割り当てる
        /// </summary>
        public virtual void UpdateContent(T itemData)
        {
        }
    }
}
