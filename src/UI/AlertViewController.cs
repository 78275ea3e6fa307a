using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// A dialog with a title, a message and up to two buttons (cancel, OK). A button is shown only
    /// when the options give it a title; a press runs its action once and dismisses the alert.
    /// </summary>
    public class AlertViewController : ViewController
    {
        [SerializeField]
        private Text _titleLabel;
        [SerializeField]
        private Text _messageLabel;
        [SerializeField]
        private Button _cancelButton;
        [SerializeField]
        private Text _cancelButtonLabel;
        [SerializeField]
        private Button _okButton;
        [SerializeField]
        private Text _okButtonLabel;

        private bool _isDismissed;

        protected Button CancelButton { get { return _cancelButton; } }
        protected Text CancelButtonLabel { get { return _cancelButtonLabel; } }
        protected Button OkButton { get { return _okButton; } }
        protected Text OkButtonLabel { get { return _okButtonLabel; } }

        /// <summary>
        /// 表示内容の設定
        /// </summary>
        public virtual void UpdateContent(string title, string message, AlertViewOptions options = null)
        {
            _titleLabel.text = title;
            _messageLabel.text = message;
            if (options == null)
            {
                options = new AlertViewOptions();
            }
            SetButton(_cancelButton, _cancelButtonLabel, options._cancelButtonTitle, options._cancelButtonDelegate);
            SetButton(_okButton, _okButtonLabel, options._okButtonTitle, options._okButtonDelegate);
        }

        /// <summary>
        /// Closes the alert: its GameObject is destroyed.
        /// </summary>
        public virtual void Dismiss()
        {
            _isDismissed = true;
            Destroy(gameObject);
        }

        private void SetButton(Button button, Text label, string buttonTitle, Action buttonDelegate)
        {
            button.gameObject.SetActive(buttonTitle != null);
            if (buttonTitle == null)
            {
                return;
            }
            label.text = buttonTitle;
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                // Once dismissed, a further press does nothing.
                if (_isDismissed)
                {
                    return;
                }
                if (buttonDelegate != null)
                {
                    buttonDelegate();
                }
                Dismiss();
            });
        }
    }
}
