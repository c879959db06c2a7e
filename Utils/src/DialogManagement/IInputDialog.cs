namespace Utils.DialogManagement
{
    /// <summary>
    /// Represents an input dialog that allows the target user to input textual values (e.g. a password).
    /// </summary>
    public interface IInputDialog : IMessageDialog
    {
        /// <summary>
        /// Gets the value entered by the end user.
        /// </summary>
        string Value { get; }
    }
}
