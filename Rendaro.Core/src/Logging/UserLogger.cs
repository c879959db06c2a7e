/*
 * Queues log messages from callers and writes them on a single background thread to an NLog
 * logger, raising NewLogMessage for each message that is written. Log adds an entry to a locked
 * list and signals an AutoResetEvent. The logger thread wakes on that signal, takes and clears the
 * list, then handles each entry in order. A thread-pool loop resets a shared counter every second.
 * Messages flagged for suppression are dropped when they repeat the last written message or once
 * 1000 messages have been written in the current second. Dispose sets a flag that ends the reset
 * loop and aborts the logger thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using NLog;

namespace Rendaro.Logging {
    public class UserLogger : IUserLogger, IDisposable {
        /// <summary>
        /// Each entry pairs the text with its suppressEqualMessages flag; the list itself is the
        /// lock object.
        /// </summary>
        private readonly List<Tuple<string, bool>> _messageQueue = new List<Tuple<string, bool>>();
        private readonly AutoResetEvent _logEvent = new AutoResetEvent(false);
        private readonly Thread _loggerThread;
        private readonly Logger _logger;
        private bool _isDisposed;
        private int _logCounterForThisSecond;
        private string _lastLogMessage = string.Empty;

        public UserLogger(Logger logger) {
            _logger = logger;
            ThreadPool.QueueUserWorkItem(
                o => {
                    while (!_isDisposed) {
                        // Zeroing once per second makes the 1000 limit in LogThreadProc apply per
                        // one-second window.
                        _logCounterForThisSecond = 0;
                        Thread.Sleep(TimeSpan.FromSeconds(1));
                    }
                }
            );
            _loggerThread = new Thread(LogThreadProc) { Name = "UserLogger", IsBackground = true };
            _loggerThread.Start();
        }

        public event Action<string> NewLogMessage;

        public void Log(string message, bool suppressEqualMessages = false) {
            lock (_messageQueue) {
                _messageQueue.Add(new Tuple<string, bool>(message, suppressEqualMessages));
            }
            // AutoResetEvent merges several Set calls into one wake-up, but no message is lost
            // because each wake-up empties the whole queue.
            _logEvent.Set();
        }

        private void LogThreadProc() {
            while (_logEvent
                .WaitOne()) {
                List<Tuple<string, bool>> messageQueue;
                lock (_messageQueue) {
                    // Copying and clearing under the lock lets NLog and the event handlers run
                    // without holding it, so Log callers are not blocked.
                    messageQueue = _messageQueue.ToList();
                    _messageQueue.Clear();
                }

                foreach (Tuple<string, bool> message in messageQueue) {
                    // Unflagged messages always pass. A flagged message is skipped if it equals
                    // the last written text or the counter has reached 1000, and a skipped message
                    // does not update _lastLogMessage. Example: flagged "Saved" arriving twice in
                    // a row is written once.
                    if ((message.Item1 == _lastLogMessage || _logCounterForThisSecond >= 1000) && message.Item2) {
                        continue;
                    }
                    _lastLogMessage = message.Item1;
                    Interlocked.Increment(ref _logCounterForThisSecond);
                    _logger.Info(message.Item1);
                    // The handler is read into a local once, so an unsubscribe between the null
                    // check and the call cannot leave it null.
                    var newLogMessage = NewLogMessage;
                    if (newLogMessage != null) {
                        newLogMessage(message.Item1);
                    }
                }
            }
        }

        public void Dispose() {
            _isDisposed = true;
            _loggerThread.Abort();
        }

        /// <summary>
        /// Calls to this method are compiled in only when DEBUG is defined; it forwards
        /// DebugListener output through Log with a prefix.
        /// </summary>
        [Conditional("DEBUG")]
        private void AttachDebugger() {
            var debugListener = new DebugListener();
            debugListener.Writing += message => {
                Log("DEBUG:  " + message);
            };
        }
    }
}
