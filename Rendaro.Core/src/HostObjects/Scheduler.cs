using System;
using System.Collections.Generic;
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
            var patchInfo = _runtimeScope.Current.PatchInfo;
            var preparedPatchInfo = _runtimeScope.MostFuture.PatchInfo;
            var position = patchInfo.Pos;
            var due = new List<ScheduleInfo>();
            lock (_scheduled)
                _scheduled.RemoveAll(it =>
                {
                    var schedulingPatchInfo = it.Patch.PatchInfo;
                    if (schedulingPatchInfo == patchInfo && it.Due <= position)
                    {
                        due.Add(it);
                        return true;
                    }
                    // A run that replaced the scheduling patch's run drops its actions; those of a
                    // run still being prepared wait until it is current.
                    return schedulingPatchInfo != patchInfo && schedulingPatchInfo != preparedPatchInfo;
                });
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
            Patch = patch;
            Due = start.Add(duration);
            Action = action;
            RemoveWhenTransportHasStopped = removeWhenTransportHasStopped;
        }

        public Patch Patch { get; private set; }
        /// <summary>
        /// The song position at which the action runs.
        /// </summary>
        public Position Due { get; private set; }
        public Action Action { get; private set; }
        public bool RemoveWhenTransportHasStopped { get; private set; }
    }
}
