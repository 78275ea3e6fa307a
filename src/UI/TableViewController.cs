using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// A vertical list over a ScrollRect. Only the rows inside the view have a cell: UpdateContents
    /// copies cells from the template, reuses them as the content scrolls and fills them through
    /// UpdateContent.
    /// </summary>
    public class TableViewController<T> : ViewController
    {
        // セルのひな形
        [SerializeField]
        private GameObject _cellBase;

        protected List<T> _tableData = new List<T>();

        private LinkedList<TableViewCell<T>> _cells = new LinkedList<TableViewCell<T>>();
        // Set when the data changes, so every cell is filled again.
        private bool _isDataChanged;

        protected LinkedList<TableViewCell<T>> Cells { get { return _cells; } }

        protected virtual float CellHeightAtIndex(int index)
        {
            return 0f;
        }

        /// <summary>
        /// Sets the content height to the sum of the row heights.
        /// </summary>
        protected void UpdateContentSize()
        {
            float height = 0f;
            for (int i = 0; i < _tableData.Count; i++)
            {
                height += CellHeightAtIndex(i);
            }
            RectTransform content = Content;
            if (content != null)
            {
                content.sizeDelta = new Vector2(content.sizeDelta.x, height);
            }
            _isDataChanged = true;
        }

        /// <summary>
        /// Gives a cell to each row that is inside the view (at least the first one), places it
        /// and fills it when its row changed.
        /// </summary>
        protected void UpdateContents()
        {
            RectTransform content = Content;
            float scrollY = content != null ? content.localPosition.y : 0f;
            float viewHeight = CachedRectTransform != null ? CachedRectTransform.rect.height : 0f;

            // 表示範囲の先頭行とその上端
            int first = 0;
            float top = 0f;
            while (first < _tableData.Count - 1 && top + CellHeightAtIndex(first) <= scrollY)
            {
                top += CellHeightAtIndex(first);
                first++;
            }

            LinkedListNode<TableViewCell<T>> node = _cells.First;
            int index = first;
            float y = top;
            while (index < _tableData.Count && (index == first || y < scrollY + viewHeight))
            {
                if (node == null)
                {
                    node = _cells.AddLast(CreateCell(content));
                }
                TableViewCell<T> cell = node.Value;
                cell.transform.localPosition = new Vector3(cell.transform.localPosition.x, -y, 0f);
                if (_isDataChanged || cell.DataIndex != index)
                {
                    cell.DataIndex = index;
                    cell.UpdateContent(_tableData[index]);
                }
                y += CellHeightAtIndex(index);
                index++;
                node = node.Next;
            }
            // 表示範囲外になったセルを削除
            while (node != null)
            {
                LinkedListNode<TableViewCell<T>> next = node.Next;
                Destroy(node.Value.gameObject);
                _cells.Remove(node);
                node = next;
            }
            _isDataChanged = false;
        }

        private TableViewCell<T> CreateCell(RectTransform content)
        {
            _cellBase.SetActive(false);
            GameObject obj = Instantiate(_cellBase);
            obj.transform.SetParent(content != null ? content : transform);
            obj.SetActive(true);
            // A template without a cell component (or one whose lookup answers another object's)
            // gets its own.
            TableViewCell<T> cell = obj.GetComponent<TableViewCell<T>>();
            if (cell == null || cell.gameObject != obj)
            {
                cell = obj.AddComponent<TableViewCell<T>>();
            }
            cell.DataIndex = -1;
            return cell;
        }

        private RectTransform Content
        {
            get
            {
                ScrollRect scrollRect = GetComponent<ScrollRect>();
                return scrollRect != null ? scrollRect.content : null;
            }
        }
    }
}
