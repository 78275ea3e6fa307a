using UnityEngine;

namespace UI
{
    /// <summary>
    /// Base of every view: a MonoBehaviour on a RectTransform with a title that the navigation
    /// controller writes on its back button.
    /// </summary>
    public class ViewController : MonoBehaviour
    {
        private RectTransform _cachedRectTransform;

        public RectTransform CachedRectTransform
        {
            get
            {
                if (_cachedRectTransform == null)
                {
                    _cachedRectTransform = GetComponent<RectTransform>();
                }
                return _cachedRectTransform;
            }
        }

        /// <summary>
        /// ビューのタイトル
        /// </summary>
        public virtual string Title
        {
            get { return string.Empty; }
        }
    }
}
