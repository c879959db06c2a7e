using System.Windows;

namespace Utils.DialogManagement
{
    /// <summary>
    /// Provides a means of hosting a dialog.
    /// </summary>
    public interface IDialogHost
    {
        /// <summary>
        /// Gets or sets the content to display on the target control.
        /// </summary>
        object DialogPlaceholderContent { get; set; }

        /// <summary>
        /// Gets the host's original content.
        /// </summary>
        FrameworkElement OriginalContent { get; }        
    }
}
