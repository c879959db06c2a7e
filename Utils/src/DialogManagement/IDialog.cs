using System;

namespace Utils.DialogManagement
{
    /// <summary>
    /// Represents a dialog shown on the dialog host, whose buttons run the actions set here.
    /// </summary>
    public interface IDialog
    {
        /// <summary>
        /// Runs when the user clicks OK.
        /// </summary>
        Action Ok { get; set; }

        /// <summary>
        /// Runs when the user clicks Yes.
        /// </summary>
        Action Yes { get; set; }

        /// <summary>
        /// Runs when the user clicks No.
        /// </summary>
        Action No { get; set; }

        /// <summary>
        /// Gets or sets the caption of the Yes button.
        /// </summary>
        string YesText { get; set; }

        /// <summary>
        /// Gets or sets the caption of the No button.
        /// </summary>
        string NoText { get; set; }

        /// <summary>
        /// Shows the dialog on the dialog host.
        /// </summary>
        void Show();
    }
}
