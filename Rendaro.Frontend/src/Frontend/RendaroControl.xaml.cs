/*
 * WPF host control that switches its main area between the code editor and the live view of a
 * running ensemble, driven by run and stop messages and view requests. ShowView picks or builds
 * the view, and ShowContent marshals the swap onto the UI thread. A dialog layer sits over the
 * content: while a dialog is shown, the current content is stashed and restored when the dialog
 * closes. Ctrl+S saves all documents and F5 requests a run.
 */
namespace Rendaro.Frontend
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Rendaro.Frontend.Messages;
    using Rendaro.Frontend.ViewModels;
    using Rendaro.Messages;
    using Mvvm;
    using NLog;
    using Utils.DialogManagement;
    using Utils.Messaging;

    public partial class RendaroControl : UserControl, IDialogHost
    {
        private readonly IDocumentManager documentManager;
        private readonly ViewFactory viewFactory;
        private readonly RuntimeScope runtimeScope;
        private readonly Func<Control, string, LiveViewModel> liveViewModelFactory;

        internal RendaroControl(
            ViewFactory viewFactory,
            Logger logger,
            RuntimeScope runtimeScope,
            Func<Control, string, LiveViewModel> liveViewModelFactory)
        {
            logger.Info("RendaroControl CTOR");

            this.Loaded += (s, e) =>
            {
                logger.Info("RendaroControl Loaded.");
                // Logs the managed thread ID of the UI thread, which helps when reading threading
                // issues in the logs.
                logger.Info("UI thread ID: " + System.Threading.Thread.CurrentThread.ManagedThreadId);
            };

            this.viewFactory = viewFactory;
            this.runtimeScope = runtimeScope;
            this.liveViewModelFactory = liveViewModelFactory;

            // Logs fatal dispatcher exceptions. Handled is not set, so the exception keeps
            // propagating.
            this.Dispatcher.UnhandledException += (s, e) =>
            {
                logger.FatalException("Dispatcher generic exception occurred", e.Exception);
            };

            // Must run before ShowView, which writes into contentLayer and dialogLayer created
            // from the XAML.
            this.InitializeComponent();
            this.ShowView(typeof(CodeEditorViewModel));
        }

        public event MessageEventHandler SendMessage;

        public void HandleMessage(EnsembleRunningMessage message)
        {
            this.ShowView(typeof(Frontend.Views.LiveView));
        }

        public void HandleMessage(EnsembleStoppedMessage message)
        {
            this.ShowView(typeof(CodeEditorViewModel));
        }

        public void HandleMessage(ShowViewRequest message)
        {
            // A view-model type takes precedence. Only when it is null is the prebuilt view from
            // the request shown.
            if (message.ViewModelType != null)
            {
                this.ShowView(message.ViewModelType);
            }
            else
            {
                ShowContent(() => message.View);
            }
        }

        private void ShowView(Type viewModelType)
        {
            // LiveView is a view type used here as a marker instead of a view-model type.
            if (viewModelType == typeof(Frontend.Views.LiveView))
            {
                var rootPatchControl = this.runtimeScope.Current.PatchManager.RootPatchControl;

                // Walks up the logical tree from the root patch control to find any LiveView that
                // still hosts it. That view is disposed before a new LiveView wraps the same
                // control.
                DependencyObject parent = rootPatchControl.Parent;
                while (parent != null && !(parent is Frontend.Views.LiveView))
                    parent = LogicalTreeHelper.GetParent(parent);
                var existingLiveView = parent as Frontend.Views.LiveView;

                if (existingLiveView != null)
                {
                    existingLiveView.Dispose();
                }

                // The new view model gets the root patch control and the type name of the root
                // patch.
                var view = (Frontend.Views.LiveView)this.viewFactory.GetViewForModel(
                    this.liveViewModelFactory(
                        rootPatchControl,
                        this.runtimeScope.Current.PatchManager.RootPatch.GetType().Name));

                ShowContent(() => view);
            }
            else
            {
                // The view is resolved inside the deferred lambda, so its creation also happens on
                // the UI thread.
                ShowContent(() => this.viewFactory.GetViewForModel(viewModelType));
            }
        }

        private void ShowContent(Func<object> getView)
        {
            Action action = () =>
            {
                this.SetContent(getView());
            };

            // Runs directly on the UI thread. Otherwise Dispatcher.Invoke blocks the caller until
            // the content has been set.
            if (this.Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                this.Dispatcher.Invoke(action);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Both Ctrl keys are checked, so either one with S saves all documents and stops
            // further handling of the key.
            if (e.Key == Key.S) 
            {
                if (Keyboard.PrimaryDevice.IsKeyDown(Key.LeftCtrl) || 
                    Keyboard.PrimaryDevice.IsKeyDown(Key.RightCtrl))
                {
                    this.documentManager.SaveAll();
                    e.Handled = true;
                }
            }

            // F5 is not marked handled, so base handling still sees it.
            if (e.Key == Key.F5)
            {
                this.SendMessage(new RunEnsembleRequest());
            }

            base.OnKeyDown(e);
        }

        #region Dialogs

        public object DialogPlaceholderContent
        {
            get
            {
                return this.dialogLayer.Content;
            }

            set
            {
                this.dialogLayer.Content = value;
                // Closing a dialog (null) restores the stashed content. Showing one stashes the
                // current content only if there is any. For example, if dialog A hides the editor
                // and dialog B then replaces A, the content layer is already null, so the editor
                // stays stashed and returns when B closes.
                if (value == null)
                {
                    this.contentLayer.Content = this._dialogSavedOriginalContent;
                }
                else
                {
                    if (this.OriginalContent != null)
                    {
                        this._dialogSavedOriginalContent = this.OriginalContent;
                        this.contentLayer.Content = null;
                    }
                }
            }
        }

        public System.Windows.FrameworkElement OriginalContent
        {
            get
            {
                // Content that is not a FrameworkElement reads as null here, so it is never
                // stashed.
                return this.contentLayer.Content as System.Windows.FrameworkElement;
            }
        }

        /// <summary>
        /// Content hidden while a dialog is open, or content that arrived during one.
        /// </summary>
        private object _dialogSavedOriginalContent;

        private void SetContent(object content)
        {
            // While a dialog is open, new content goes into the stash, so it appears only when the
            // dialog closes.
            if (this.dialogLayer.Content == null)
            {
                this.contentLayer.Content = content;
            }
            else
            {
                this._dialogSavedOriginalContent = content;
            }
        }

        #endregion
    }
}
