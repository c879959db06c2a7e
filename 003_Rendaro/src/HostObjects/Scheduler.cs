using System;
using System.Collections.Generic;
using System.Linq;
using Rendaro.Messages;

namespace Rendaro.HostObjects
{
    /// <summary>
    /// Runs each scheduled action once, when the song position reaches its start plus its
    /// duration.
    /// </summary>
    internal sealed class Scheduler
    {
        private readonly RuntimeScope _runtimeScope;
        private readonly List<ScheduleInfo> _scheduled = new List<ScheduleInfo>();

        public void Schedule(ScheduleInfo scheduleInfo)
        {
            lock (_scheduled)
                _scheduled.Add(scheduleInfo);
        }

        public void ProcessScheduling()
        {
            var position = _runtimeScope.Current.PatchInfo.Pos;
            List<ScheduleInfo> due;
            lock (_scheduled)
            {
                due = _scheduled.Where(it => it.Due <= position).ToList();
                _scheduled.RemoveAll(due.Contains);
            }
            foreach (var scheduleInfo in due)
                scheduleInfo.Action();
        }

        public void OnTransportStopped()
        {
            lock (_scheduled)
                _scheduled.RemoveAll(it => it.RemoveWhenTransportHasStopped);
        }

        public void HandleMessage(EnsembleStoppedMessage message)
        {
            lock (_scheduled)
                _scheduled.Clear();
        }
    }

    internal sealed class ScheduleInfo
    {
        public ScheduleInfo(Patch patch, Position start, Position duration, Action action, bool removeWhenTransportHasStopped)
        {
            Due = start.Add(duration);
            Action = action;
            RemoveWhenTransportHasStopped = removeWhenTransportHasStopped;
        }

        /// <summary>
        /// The song position at which the action runs.
        /// </summary>
        public Position Due { get; private set; }
        public Action Action { get; private set; }
        public bool RemoveWhenTransportHasStopped { get; private set; }
    }

    internal static class MathHelper
    {
        /// <summary>
        /// The line through (x1, y1) and (x2, y2), at value.
        /// </summary>
        public static double Map(double x1, double y1, double x2, double y2, double value)
        {
            return y1 + (value - x1) * (y2 - y1) / (x2 - x1);
        }
    }
}
