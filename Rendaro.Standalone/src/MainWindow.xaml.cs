/*
 * Borderless main window that serves as its own binding source. It exposes minimize, restore,
 * maximize and close commands, plus two flags that tell the view which of restore or maximize to
 * offer. The window can be dragged by any single left click that reaches it. It hosts the Rendaro
 * control inside a placeholder declared in the XAML.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Rendaro.Frontend;
using Utils;

namespace Rendaro.Standalone
{
    public partial class MainWindow : INotifyPropertyChanged
    {
        readonly RendaroControl _rendaroControl;

        void Ctor()
        {
            // Each command only changes WindowState or closes the window.
            MinimizeWindowStateCommand = new RelayCommand(() => WindowState = WindowState.Minimized);
            RestoreWindowStateCommand = new RelayCommand(() => WindowState = WindowState.Normal);
            MaximizeWindowStateCommand = new RelayCommand(() => WindowState = WindowState.Maximized);
            CloseWindowCommand = new RelayCommand(Close);

            // The two Can flags are computed from WindowState and have no setters, so bindings
            // learn about a change only through these notifications.
            StateChanged += (s, e) =>
            {
                OnPropertyChanged("CanRestoreWindowState");
                OnPropertyChanged("CanMaximizeWindowState");
            };

            // The data context is set before InitializeComponent, so bindings created while the
            // XAML loads already resolve against this window.
            DataContext = this;
            InitializeComponent();
            // This must come after InitializeComponent, because the placeholder element does not
            // exist until the XAML has loaded.
            rendaroControlPlaceholder.Content = _rendaroControl;
        }

        public ICommand MinimizeWindowStateCommand { get; private set; }
        public ICommand RestoreWindowStateCommand { get; private set; }
        public ICommand MaximizeWindowStateCommand { get; private set; }
        public ICommand CloseWindowCommand { get; private set; }

        /// <summary>
        /// Exactly one of these two flags is true at any time. A maximized window offers restore,
        /// and any other state offers maximize.
        /// </summary>
        public bool CanRestoreWindowState
        {
            get { return WindowState == WindowState.Maximized; }
        }

        public bool CanMaximizeWindowState
        {
            get { return WindowState != WindowState.Maximized; }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Only a single click starts a drag. A double click returns here and is left
            // unhandled.
            if (e.ClickCount != 1)
                return;

            // DragMove blocks until the mouse button is released.
            DragMove();
            e.Handled = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
