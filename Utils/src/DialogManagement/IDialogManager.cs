namespace Utils.DialogManagement
{
    /// <summary>
    /// Creates the dialogs the application shows to the user.
    /// </summary>
    public interface IDialogManager
    {
        IMessageDialog CreateMessageDialog(string message, DialogMode mode);

        IMessageDialog CreateMessageDialog(string message, string title, DialogMode mode);

        IInputDialog CreateInputDialog(string title, DialogMode mode);
    }
}
