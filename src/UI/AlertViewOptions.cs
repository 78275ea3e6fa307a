namespace UI
{
    /// <summary>
    /// Button titles and actions of an alert; a null title hides that button.
    /// </summary>
    public class AlertViewOptions
    {
        public string _cancelButtonTitle;
        public System.Action _cancelButtonDelegate;
        public string _okButtonTitle;
        public System.Action _okButtonDelegate;
    }
}
