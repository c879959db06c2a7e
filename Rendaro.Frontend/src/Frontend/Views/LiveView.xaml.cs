/*
 * Hosts the live UI and keeps keyboard focus on itself once it loads. Key presses and releases are
 * passed to the current runtime's keyboard callback manager, once per physical press. It also lets
 * grouped toggle buttons behave like radio buttons, and disposing the view disposes its
 * LiveViewModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Rendaro.Frontend.ViewModels;
using Rendaro.UIRuntime;
using EnumerableExtensions;
using Utils.Messaging;
using Rendaro.PatchUiControls;
using Key = System.Windows.Input.Key;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using UserControl = System.Windows.Controls.UserControl;

namespace Rendaro.Frontend.Views
{
	public partial class LiveView : UserControl, IToggleButtonAnchor, IDisposable
	{
		public event MessageEventHandler SendMessage;
		
		/// <summary>
		/// Keys currently held down. A key is forwarded on its first KeyDown and on its matching
		/// KeyUp, so auto-repeated KeyDown events while it is held are dropped.
		/// </summary>
		readonly List<Key> _pressedKeys = new List<Key>();
		readonly RuntimeScope _runtimeScope;

		public LiveView()
		{
			InitializeComponent();
			Loaded += OnLoaded;
		}


		void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			/* The call to focus needs to be delayed until all UI has been set up because they might steal it away. */
			Focus();
			Keyboard.Focus(this);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (!_pressedKeys.Contains(e.Key))
			{
				_pressedKeys.Add(e.Key);
				_runtimeScope.Current.KeyboardCallbackManager.OnKeyDown(e);
			}

			base.OnKeyDown(e);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			// A KeyUp for a key whose KeyDown was never seen here is not forwarded.
			if (_pressedKeys.Contains(e.Key))
			{
				_pressedKeys.Remove(e.Key);
				_runtimeScope.Current.KeyboardCallbackManager.OnKeyUp(e);
			}

			base.OnKeyUp(e);
		}

		/// <summary>
		/// If the sender has a group name, every other descendant toggle button in groupName is
		/// unchecked, and the name match ignores case. For example, checking a button in "Mode"
		/// unchecks the other buttons in "mode" or "MODE".
		/// </summary>
		public void DisableGroup(ToggleButton sender, string groupName)
		{
			if (string.IsNullOrWhiteSpace(sender.GroupName))
				return;

			this.GetVisualDescendants(false)
				.OfType<ToggleButton>()
				.Where(it => !string.IsNullOrWhiteSpace(it.GroupName))
				.Where(it => it.GroupName.ToLower() == groupName.ToLower())
				.Where(it => it != sender)
				.ForEach(it => it.IsChecked = false);
		}

		public void Dispose()
		{
			if (DataContext != null)
				(DataContext as LiveViewModel).Dispose();
		}
	}
}
