using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UI
{
    /// <summary>
    /// Pages laid side by side in the content of a ScrollRect, one view width apart. MovePage slides
    /// the content to a page; a drag ends by snapping to the nearest page.
    /// </summary>
    public class PagingScrollViewController : ViewController, IBeginDragHandler, IEndDragHandler
    {
        private PageControl _pageControl = new PageControl();
        private Action _animationBeginAction;
        private Action _animationEndAction;
        private Coroutine _animation;

        public PageControl PageControl { get { return _pageControl; } }

        /// <summary>
        /// ページ数
        /// </summary>
        public int PageNum
        {
            get { return _pageControl.NumberOfPages; }
            set { _pageControl.NumberOfPages = value; }
        }

        /// <summary>
        /// Shows the page at once, without the begin and end actions.
        /// </summary>
        public int StartPageIndex
        {
            set
            {
                _pageControl.CurrentPageIndex = value;
                SetContentX(PageX(_pageControl.CurrentPageIndex));
            }
        }

        public void SetAnimationBeginAction(Action action)
        {
            _animationBeginAction = action;
        }

        public void SetAnimationEndAction(Action action)
        {
            _animationEndAction = action;
        }

        /// <summary>
        /// Makes the page current and slides the content to it over time seconds; the begin action
        /// runs first and the end action once the content is there.
        /// </summary>
        public void MovePage(int index, float time)
        {
            _pageControl.CurrentPageIndex = index;
            if (_animation != null)
            {
                StopCoroutine(_animation);
                _animation = null;
            }
            if (_animationBeginAction != null)
            {
                _animationBeginAction();
            }
            if (time > 0f && gameObject.activeInHierarchy)
            {
                _animation = StartCoroutine(MovePageAnimation(time));
            }
            else
            {
                EndMovePage();
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (_animation != null)
            {
                StopCoroutine(_animation);
                _animation = null;
            }
        }

        /// <summary>
        /// Snaps to the page nearest to where the drag left the content.
        /// </summary>
        public virtual void OnEndDrag(PointerEventData eventData)
        {
            int index = _pageControl.CurrentPageIndex;
            RectTransform content = Content;
            if (content != null && PageWidth > 0f)
            {
                index = (int)Math.Round(-content.localPosition.x / PageWidth);
            }
            MovePage(index, 0.3f);
        }

        private IEnumerator MovePageAnimation(float time)
        {
            float fromX = Content != null ? Content.localPosition.x : 0f;
            float toX = PageX(_pageControl.CurrentPageIndex);
            float elapsed = 0f;
            while (elapsed < time)
            {
                yield return null;
                elapsed += Time.deltaTime;
                SetContentX(fromX + (toX - fromX) * Math.Min(1f, elapsed / time));
            }
            EndMovePage();
        }

        private void EndMovePage()
        {
            _animation = null;
            SetContentX(PageX(_pageControl.CurrentPageIndex));
            if (_animationEndAction != null)
            {
                _animationEndAction();
            }
        }

        private RectTransform Content
        {
            get
            {
                ScrollRect scrollRect = GetComponent<ScrollRect>();
                return scrollRect != null ? scrollRect.content : null;
            }
        }

        // 1ページの幅 (ビューの幅)
        private float PageWidth
        {
            get { return CachedRectTransform != null ? CachedRectTransform.rect.width : 0f; }
        }

        private float PageX(int index)
        {
            return -index * PageWidth;
        }

        private void SetContentX(float x)
        {
            RectTransform content = Content;
            if (content != null)
            {
                Vector3 pos = content.localPosition;
                content.localPosition = new Vector3(x, pos.y, pos.z);
            }
        }
    }
}
