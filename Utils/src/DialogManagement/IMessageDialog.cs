namespace Utils.DialogManagement
{
    /// <summary>
    /// Represents a dialog that displays a simple message.
    /// </summary>
    public interface IMessageDialog : IDialog
    {
        /// <summary>
        /// Gets or sets the message the dialog displays.
        /// </summary>
        string Message { get; set; }
    }
}
