using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// A stack of views: Push shows a view over the current one, Pop returns to the one below.
    /// The back button calls OnPressBackButton, which pops by default.
    /// </summary>
    public class NavigationViewController : ViewController
    {
        [SerializeField]
        private Button _backButton;
        [SerializeField]
        private Text _backButtonLabel;

        // 表示中のビューの下に積まれたビュー
        private Stack<ViewController> _stackedViews = new Stack<ViewController>();
        // 表示中のビュー
        private ViewController _currentView;

        public Button BackButton { get { return _backButton; } }
        public Text BackButtonLabel { get { return _backButtonLabel; } }
        protected Stack<ViewController> StackedViews { get { return _stackedViews; } }

        /// <summary>
        /// When true, Push and Pop write the Title of the view below the top into the back button label.
        /// </summary>
        public bool IsUpdateBackButtonLabel { get; set; } = true;

        protected virtual void Awake()
        {
            if (_backButton != null)
            {
                _backButton.onClick.AddListener(OnPressBackButton);
            }
        }

        /// <summary>
        /// Shows the view; the current one is hidden and stacked under it. The first view pushed
        /// becomes the root and leaves the back button as it is.
        /// </summary>
        public void Push(ViewController newView)
        {
            newView.gameObject.SetActive(true);
            if (_currentView == null)
            {
                _currentView = newView;
                return;
            }
            ViewController lastView = _currentView;
            lastView.gameObject.SetActive(false);
            _stackedViews.Push(lastView);
            _currentView = newView;

            if (IsUpdateBackButtonLabel)
            {
                BackButtonLabel.text = lastView.Title;
            }
            ControlBackButtonOnPush(lastView);
        }

        /// <summary>
        /// Hides the top view and shows the one below it; does nothing at the root.
        /// </summary>
        public void Pop()
        {
            if (_stackedViews.Count < 1)
            {
                return;
            }
            ViewController lastView = _stackedViews.Pop();
            _currentView.gameObject.SetActive(false);
            lastView.gameObject.SetActive(true);
            _currentView = lastView;

            if (IsUpdateBackButtonLabel && _stackedViews.Count >= 1)
            {
                BackButtonLabel.text = _stackedViews.Peek().Title;
            }
            ControlBackButtonOnPop();
        }

        /// <summary>
        /// 戻るボタン押下時 (既定はひとつ戻る)
        /// </summary>
        public virtual void OnPressBackButton()
        {
            Pop();
        }

        /// <summary>
        /// After a push the back button is shown.
        /// </summary>
        public virtual void ControlBackButtonOnPush(ViewController lastView)
        {
            BackButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// After a pop the back button stays as it is; subclasses hide it at the root.
        /// </summary>
        public virtual void ControlBackButtonOnPop()
        {
        }
    }
}
