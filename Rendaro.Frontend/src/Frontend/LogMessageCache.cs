/*
 * Keeps the most recent user log messages, newest first, and relays each new one to subscribers of
 * NewLogMessages. The list starts with a welcome line and is capped at 500 entries, and each
 * method here locks the list before touching it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendaro.Logging;

namespace Rendaro.Frontend
{
    class LogMessageCache
    {
        private readonly List<string> _logMessages = new List<string>
            { "Welcome!"};
        private readonly IUserLogger _logger;
        /// <summary>
        /// Starts with a no-op handler so Log can invoke it without a null check even when nobody
        /// subscribed.
        /// </summary>
        private Action<string> _newLogMessageList = _ => { };

        private void Ctor()
        {
            _logger.NewLogMessage += Log;
        }

        public event Action<string> NewLogMessages
        {
            add { _newLogMessageList += value; }
            remove { _newLogMessageList -= value; }
        }

        private void Log(string message)
        {
            lock (_logMessages)
            {
                _logMessages.Insert(0, message);
                // Inserting at index 0 keeps newest first, so dropping the last entry removes the
                // oldest; the 501st insert takes the count back to 500.
                if (_logMessages.Count > 500){
                    _logMessages.RemoveAt(_logMessages.Count - 1);
                }
                // Subscribers run while the lock is still held.
                _newLogMessageList(message);
            }
        }

        public IEnumerable<string> GetMessages()
        {
            // Returns a copy so callers can enumerate without holding the lock.
            lock (_logMessages)
                return _logMessages.ToList();
        }

        public void Clear()
        {
            lock (_logMessages)
                _logMessages.Clear();
        }
    }
}
