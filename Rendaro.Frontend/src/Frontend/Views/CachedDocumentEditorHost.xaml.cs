/*
 * Hosts one EnsembleEditorView per document file name, so switching back to a document shows its
 * existing view instead of building a new one. Setting EnsembleEditorViewModel either reuses the
 * cached view for the model's file name or asks the ViewFactory for a new one and caches it. When
 * the document manager raises DocumentDiscarded, the entries for that file name are removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Mvvm;

namespace Rendaro.Frontend.Views
{
	/// <summary>
	///  This controls caches EnsembleEditorView for each document.
	/// </summary>
	partial class CachedDocumentEditorHost : UserControl
	{
		/// <summary>
		/// Each entry is keyed by the document's file name, and a lookup takes the first entry
		/// whose name matches exactly.
		/// </summary>
		readonly List<Tuple<string, EnsembleEditorView>> _viewCache = new List<Tuple<string, EnsembleEditorView>>();
		readonly ViewFactory _viewFactory;
		ViewModels.EnsembleEditorViewModel _ensembleEditorViewModel;

		public CachedDocumentEditorHost(ViewFactory viewFactory, IDocumentManager documentManager)
		{
			_viewFactory = viewFactory;
			documentManager.DocumentDiscarded += RemoveViewFromCache;
			InitializeComponent();
		}

		public ViewModels.EnsembleEditorViewModel EnsembleEditorViewModel
		{
			set
			{
				_ensembleEditorViewModel = value;

				// A null model is stored, but Content is left unchanged, so the previous view
				// stays on screen.
				if (value == null)
					return;

				var viewCache = _viewCache.FirstOrDefault(it => it.Item1 == value.Document.FileName);
				if (viewCache != null)
				{
					Content = viewCache.Item2;
					// Only a reused view gets this handler. It runs on the view's next Loaded and
					// then unsubscribes itself.
					viewCache.Item2.Loaded += EnsembleEditorViewOnLoaded;
				}
				else
				{
					var ensembleEditorView = (EnsembleEditorView)_viewFactory.GetViewForModel(value);
					_viewCache.Add(new Tuple<string, EnsembleEditorView>(value.Document.FileName, ensembleEditorView));
					Content = ensembleEditorView;
				}
			}

			get { return _ensembleEditorViewModel; }
		}

		static void EnsembleEditorViewOnLoaded(object sender, System.Windows.RoutedEventArgs routedEventArgs)
		{
			var v = (EnsembleEditorView) sender;
			var vm = (ViewModels.EnsembleEditorViewModel) v.DataContext;

			// The mode is read from the view's DataContext, so the caret goes to whichever editor
			// is currently shown.
			if (vm.IsInSourceMode)
				v.SourceCode.SetFocusOnCarret();
			else
				v.UiCode.SetFocusOnCarret();

			v.Loaded -= EnsembleEditorViewOnLoaded;
		}

		void RemoveViewFromCache(string fileName)
		{
			var viewCaches = _viewCache.Where(it => it.Item1 == fileName).ToList();
			foreach (var viewCache in viewCaches)
			{
				// A pending focus handler is detached before the entry is dropped.
				viewCache.Item2.Loaded -= EnsembleEditorViewOnLoaded;
				_viewCache.Remove(viewCache);
			}
		}
	}
}
