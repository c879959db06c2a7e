/*
 * A WPF control that lets the user choose a sample file, either through a reused open-file dialog
 * or through a popup listing the other files in the current file's directory. Releasing the left
 * mouse button on the template's border opens the popup when a file is already chosen, and falls
 * back to the dialog when none is chosen or when listing the directory fails. SelectedSample is
 * the single piece of state; FileName reads and writes through it, and each change closes the
 * popup and notifies both properties. OnApplyTemplate must run before clicks can reach the picking
 * logic.
 */
using System;
using System.CodeDom;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Rendaro.Audio;
using Rendaro.UIRuntime;
using Microsoft.Win32;
using Utils;
using Utils.Documentation;
using VerticalAlignment = System.Windows.VerticalAlignment;

namespace Rendaro.PatchUiControls
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows.Input;

    [DocAttribute]
  
    public class SamplePicker : UiControl
    {
        private readonly OpenFileDialog _dialog;
        private Popup _popup;
        private readonly ObservableCollection<SampleViewModel> _samples = new ObservableCollection<SampleViewModel>();
        private SampleViewModel _selectedSample = null;

        static SamplePicker()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SamplePicker), new FrameworkPropertyMetadata(typeof(SamplePicker)));
        }

        public SamplePicker()
        {
            EnableBindToMe = false;
            _dialog = new OpenFileDialog();
            ShowDialogCommand = new RelayCommand(ShowSamplePickDialog);
        }
   
        public ICommand ShowDialogCommand { get; private set; }

        public IEnumerable<SampleViewModel> Samples
        {
            get { return _samples; }
        }

        public SampleViewModel SelectedSample
        {
            get { return _selectedSample; }
            set
            {
                _selectedSample = value;
                if (_popup != null)
                {
                    _popup.IsOpen = false;
                }
                OnPropertyChanged("SelectedSample");
                // FileName is derived from SelectedSample, so its change has to be announced too.
                OnPropertyChanged("FileName");
            }
        }

        [DocAttribute]
        public string FileName
        {
            get
            {
                return SelectedSample == null ? "" : SelectedSample.FileName;
            }
            set
            {
                // Goes through the SelectedSample setter so the popup closes and both
                // notifications fire.
                SelectedSample = new SampleViewModel(value);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _popup = Template.FindName("PART_Popup", this) as Popup;
            var border = Template.FindName("PART_Border", this) as Border;
            // The template must contain a Border named PART_Border; otherwise the cast yields null
            // and the subscription throws.
            border.PreviewMouseLeftButtonUp += (s, e) => PrepareSamplePick(_popup);
        }

        private void PrepareSamplePick(Popup popup)
        {
            if (string.IsNullOrEmpty(FileName))
            {
                ShowSamplePickDialog();
                return;
            }
            try
            {
                // Cleared first so the list shows only the current directory; if listing fails,
                // e.g. for a missing directory, the dialog is shown instead.
                _samples.Clear();
                Directory.GetFiles(Path.GetDirectoryName(FileName))
                    .Select(it => new SampleViewModel(it)).ForEach(_samples.Add);
                popup.IsOpen = true;
            }
            catch (Exception)
            {
                ShowSamplePickDialog();
            }
        }

        private void ShowSamplePickDialog()
        {
            if (_dialog.ShowDialog().Value)
            {
                // Only a confirmed dialog choice sets WasChangedByUser here; assigning FileName
                // directly does not.
                FileName = _dialog.FileName;
                WasChangedByUser = true;
            }
        }
    }
}
