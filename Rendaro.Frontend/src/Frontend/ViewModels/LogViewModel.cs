/*
 * Keeps a newest-first, observable list of log messages capped at 500 entries. Ctor first copies
 * what the cache already holds, then subscribes to new messages. The insertions are marshalled
 * through the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Collections.ObjectModel;
using Rendaro.Util;
using Utils;
using Utils.Messaging;

namespace Rendaro.Frontend.ViewModels
{
    class LogViewModel
    {
        private readonly ObservableCollection<string> _logs = new ObservableCollection<string>();
        private readonly UiDispatcher _dispatcher;
        private readonly LogMessageCache _cache;

        public IEnumerable<string> Logs { get { return _logs; } }

        public event MessageEventHandler SendMessage;

        private void Ctor()
        {
            // Seeded messages are appended in the cache's own order, while later ones are inserted
            // at the front.
            foreach (var message in _cache.GetMessages())
            {
                _logs.Add(message);
            }
            _cache.NewLogMessages += Log;
        }

        /// <summary>
        /// Inserting at index 0 keeps the newest message first. Reaching 501 entries removes the
        /// last, oldest one, so the count stays at 500.
        /// </summary>
        private void Log(string message)
        {
            try
            {
                _dispatcher.BeginInvokeIfInitialized(() =>
                                                         {
                                                             _logs.Insert(0, message);
                                                             if (_logs.Count > 500)
                                                             {
                                                                 _logs.RemoveAt(_logs.Count - 1);
                                                             }
                                                         });
            }
            catch (ObjectDisposedException)
            {
                // Ignore, view is closed
            }
        }
        public void GotoCode()
        {
            SendMessage(new ShowViewRequest(typeof (CodeEditorViewModel)));
        }

        /// <summary>
        /// Clears only this list; the cache keeps its messages and new ones continue to arrive.
        /// </summary>
        public void ClearLog()
        {
            _logs.Clear();
        }
    }
}
