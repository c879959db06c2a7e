/*
 * Adds itself to the debug output's listeners when built and raises Writing with each text written
 * there.
 */
using System;
using System.Diagnostics;

namespace Rendaro.Logging
{
    /// <summary>
    /// Passes on what is written to the debug output.
    /// </summary>
    class DebugListener : TraceListener
    {
        public DebugListener()
        {
            Debug.Listeners.Add(this);
        }

        public event Action<string> Writing;

        public override void Write(string message)
        {
            var writing = Writing;
            if (writing != null)
                writing(message);
        }

        public override void WriteLine(string message)
        {
            // No line break is added, so subscribers get the same text from WriteLine as from
            // Write.
            Write(message);
        }
    }
}
