using System;

namespace Utils.DialogManagement
{
    /// <summary>
    /// Represents a simple waiting dialog that can display a message. In order to be implemented it has to provide methods that allows the execution of code in the UI thread, since usually you would have to spawn another thread to run the dialog in.
    /// </summary>
    public interface IWaitDialog : IMessageDialog
    {
        /// <summary>
        /// Gets or sets the delegate containing the code that will be executed once the dialog is ready.
        /// </summary>
        Action WorkerReady { get; set; }

        /// <summary>
        /// Gets or sets a value indicateing whether the dialog should be automatically closed as soon as the code delegate of WorkerReady has been finished.
        /// </summary>
        bool CloseWhenWorkerFinished { get; set; }

        /// <summary>
        /// Gets or sets the message to be displayed once the code delegate of WorkerReady has been finished.
        /// </summary>
        string ReadyMessage { get; set; }

        /// <summary>
        /// Shows the dialog and executes the passed code.
        /// </summary>
        /// <param name="workerMethod">The code to execute in the background while the dialog is displayed.</param>
        void Show(Action workerMethod);

        /// <summary>
        /// Executes the passed code in the dialog's UI thread.
        /// </summary>
        /// <param name="uiWorker">The delegate containing the code to execute in the UI thread.</param>
        void InvokeUICall(Action uiWorker);
    }
}
