namespace Utils.DialogManagement
{
    /// <summary>
    /// Defines the user's choice when closing a dialog.
    /// </summary>
    public enum DialogResultState
    {
        /// <summary>
        /// The dialog wasn't closed at all.
        /// </summary>
        Undefined,
        /// <summary>
        /// The user clicked the OK button.
        /// </summary>
        Ok,
        /// <summary>
        /// The user clicked the Cancel button.
        /// </summary>
        Cancel,
        /// <summary>
        /// The user clicked the Yes button.
        /// </summary>
        Yes,
        /// <summary>
        /// The user clicked the No button.
        /// </summary>
        No,
    }
}
