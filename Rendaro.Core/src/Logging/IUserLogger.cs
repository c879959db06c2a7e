using System;

namespace Rendaro.Logging
{
    /// <summary>
    /// The log the user sees.
    /// </summary>
    public interface IUserLogger
    {
        event Action<string> NewLogMessage;
        void Log(string message, bool suppressEqualMessages = false);
    }
}
