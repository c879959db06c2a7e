namespace Utils.DialogManagement
{
    /// <summary>
    /// Defines the content of a message dialog.
    /// </summary>
    public enum DialogMode
    {
        /// <summary>
        /// Don't display any buttons.
        /// </summary>
        None,
        /// <summary>
        /// Display an OK button.
        /// </summary>
        Ok,
        /// <summary>
        /// Display a Cancel button.
        /// </summary>
        Cancel,
        /// <summary>
        /// Display an OK and a Cancel button.
        /// </summary>
        OkCancel,
        /// <summary>
        /// Display a Yes and a No button.
        /// </summary>
        YesNo,
        /// <summary>
        /// Display a Yes, a No and a Cancel button.
        /// </summary>
        YesNoCancel,
        /// <summary>
        /// Display an error message with an OK button.
        /// </summary>
        Error,
    }
}
