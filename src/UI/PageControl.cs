namespace UI
{
    /// <summary>
    /// Page indicator of a PagingScrollViewController: the page count and the current page.
    /// </summary>
    public class PageControl
    {
        private int _currentPageIndex;

        public int NumberOfPages { get; set; }

        /// <summary>
        /// 現在のページ (0 から NumberOfPages - 1 に収める)
        /// </summary>
        public int CurrentPageIndex
        {
            get { return _currentPageIndex; }
            set { _currentPageIndex = System.Math.Max(0, System.Math.Min(value, NumberOfPages - 1)); }
        }
    }
}
