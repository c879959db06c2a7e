namespace Utils.DialogManagement
{
    /// <summary>
    /// Defines the behavior of a dialog when a button was clicked.
    /// </summary>
    public enum DialogCloseBehavior
    {
        /// <summary>
        /// The dialog will be closed automatically if a button was clicked.
        /// </summary>
        AutoCloseOnButtonClick,
        /// <summary>
        /// The behavior defined for a button determines, whether the dialog will be closed automatically.
        /// </summary>
        ExplicitClose
    }
}
