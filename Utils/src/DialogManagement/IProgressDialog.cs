namespace Utils.DialogManagement
{
    /// <summary>
    /// Represents a progress dialog that can display a message combined with a progress bar.
    /// </summary>
    public interface IProgressDialog : IWaitDialog
    {
        /// <summary>
        /// Gets or Sets the progress value to display by the dialogs progress bar.
        /// </summary>
        int Progress { get; set; }
    }
}
