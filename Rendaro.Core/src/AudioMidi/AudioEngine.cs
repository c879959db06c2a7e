/*
 * Renders one host audio buffer per ProcessAudio call by stepping frame by frame through the
 * SampleCountInCycle frames the subclass reports. For each frame it writes tempo position (ppq,
 * bar and a 1/24-beat step) into the patch info, runs voice processing and the root patch's
 * connect callback, and raises keyboard, MIDI, scheduler and UI work. That work runs either when
 * the position's Note96 value changes or when sample counters derived from the sample rate expire.
 * Ensemble messages toggle IsRunning, and transport start/stop transitions fire callbacks. Any
 * exception stops the engine and is reported to the ensemble runner.
 */
using System;
using System.Linq;
using System.Threading;
using Rendaro.HostObjects;
using Rendaro.Logging;
using Rendaro.Messages;
using Rendaro.Recording;
using Rendaro.UIRuntime;
using NLog;
using Utils.Messaging;

namespace Rendaro.AudioMidi
{
  public abstract class AudioEngine : IAudioInfo
  {
    /// <summary>
    /// Rates in calls per second; ProcessAudio turns them into frame intervals, e.g. at 48000 Hz
    /// binding runs every 1600 frames, smoothing every 48, scheduling every 96 and event raising
    /// every 480.
    /// </summary>
    private const int UiBindTimesPerSec = 30;
    private const int UiSmoothTimesPerSec = 1000;
    private const int SchedulerUpdateTimesPerSec = 500;
    private const int EventProcessingTimesPerSec = 100;

    private readonly RuntimeScope _runtimeScope;
    private readonly Scheduler _scheduler;
    private readonly AudioRecorder _audioRecorder;
    private readonly RuntimeInfo _runtimeInfo;
    private readonly IUserLogger _userLogger;
    private readonly Logger _logger;
    private readonly IEnsembleRunner _ensembleRunner;
    private readonly IMidi _midi;

    /// <summary>
    /// Step widths are recomputed each buffer, but the current-cycle counters persist across calls,
    /// so an interval can span a buffer boundary.
    /// </summary>
    private int _uiBindStepWidth;
    private int _currentUiBindingCycle;

    private int _uiSmoothStepWidth;
    private int _currentUiSmoothingCycle;

    private int _schedulerStepWidth;
    private int _currentSchedulerCycle;

    private int _eventProcessingStepWidth;
    private int _currentEventProcessingCycle;

    /// <summary>
    /// Persists across buffers so a Note96 change is detected even at the first frame of a new
    /// buffer.
    /// </summary>
    private int _last96Note;


    public abstract double SongTempo { get; }
    public abstract double SampleRate { get; }
    public abstract double SamplePosition { get; }
    public abstract bool IsTransportPlaying { get; }

    protected int CurrentCycle { get; private set; }
    protected abstract int SampleCountInCycle { get; }

    public bool IsRunning { get; private set; }
    public event MessageEventHandler SendMessage;

    public void HandleMessage(EnsembleRunningMessage message)
    {
      IsRunning = true;
    }

    public void HandleMessage(EnsembleStoppedMessage message)
    {
      IsRunning = false;
    }


    public void ProcessAudio()
    {
      try
      {
        // Logs only when the calling thread differs from the last one; the -1 start value
        // guarantees the first call logs.
        var threadId = Thread.CurrentThread.ManagedThreadId;
        if (_lastAudioThreadId != threadId)
        {
          _lastAudioThreadId = threadId;
          _userLogger.Log("Audio thread ID: " + _lastAudioThreadId, false);
        }

        // Returns before the performance measure starts, so AudioCpuLoad keeps its last value
        // while stopped.
        if (!IsRunning) { return; }

        _runtimeInfo.StartAudioPerformanceMeasure();

        var songTempo = SongTempo;
        var sampleRate = SampleRate;
        var samplePosition = SamplePosition;
        // Advances by one per frame below, while samplePosition stays at the host's buffer start.
        var offlineSamplePosition = samplePosition;

        var runtimeContext = _runtimeScope.Current;
        var patchInfo = runtimeContext.PatchInfo;
        var patchManager = runtimeContext.PatchManager;
        var voiceManager = runtimeContext.VoiceManager;
        var transportRegistrar = runtimeContext.TransportRegistrar;
        var keyboardCallbackManager = runtimeContext.KeyboardCallbackManager;
        var midiCallbackManager = runtimeContext.MidiCallbackManager;
        var note96CallbackController = runtimeContext.Note96CallbackController;
        var uiManager = runtimeContext.UiManager;

        var rootPatch = patchManager.RootPatch;

        // With no root patch loaded nothing is rendered for this buffer.
        if (rootPatch == Patch.Empty) { return; }

        patchInfo.SongTempo = songTempo;
        patchInfo.SampleRate = sampleRate;

        // The stored state is the previous buffer's; it is overwritten before the callbacks run so
        // they already see the new state.
        var isPlayingBeforeProcessing = patchInfo.IsPlaying;
        var isPlayingAfterProcessing = IsTransportPlaying;
        patchInfo.IsPlaying = isPlayingAfterProcessing;

        var playStateHasChanged = isPlayingAfterProcessing != isPlayingBeforeProcessing;

        if (playStateHasChanged)
        {
          if (patchInfo.IsPlaying)
          {
            transportRegistrar.CallStartedCallbacks();
          }
          else
          {
            // On stop, held notes are released first, then stopped callbacks run, then the
            // scheduler is told.
            _midi.ClearAllNoteOns();
            transportRegistrar.CallStoppedCallbacks();
            _scheduler.OnTransportStopped();
          }
        }

        // Integer truncation: 44100 / 1000 gives 44. A sample rate below a rate gives width 0, and
        // the >= checks then fire on every frame.
        _uiBindStepWidth = (int)(sampleRate / UiBindTimesPerSec);
        _uiSmoothStepWidth = (int)(sampleRate / UiSmoothTimesPerSec);

        _schedulerStepWidth = (int)(sampleRate / SchedulerUpdateTimesPerSec);
        _eventProcessingStepWidth = (int)(sampleRate / EventProcessingTimesPerSec);

        // Process voices in all sample frames of the current window
        // ---------------------------------------------------------------------
        for (CurrentCycle = 0;
             CurrentCycle < SampleCountInCycle;
             CurrentCycle++)
        {
          // Calculate some time and position information that is usable by
          // subsequent rendering code and change patch and voice manager
          // accordingly
          var currentPosition = isPlayingAfterProcessing ? offlineSamplePosition : samplePosition;

          // Beats elapsed = samples × BPM / (60 × sample rate); e.g. position 88200 at 120 BPM and
          // 44100 Hz gives 4.0. Negative positions clamp to 0, but NextPpq is not clamped.
          var newPpq = currentPosition * songTempo / (60d * sampleRate);
          if (newPpq < 0) { newPpq = 0; }
          patchInfo.Ppq = newPpq;
          patchInfo.NextPpq = (currentPosition + 1) * songTempo / (60d * sampleRate);
          patchInfo.SamplePos = currentPosition;
          patchInfo.DeltaFrames = CurrentCycle;

          // Assumes four beats per bar and 24 steps per beat: ppq 9.5 gives bar 2, beat 1.5, step
          // 36.
          var beatPosition = (int) newPpq;
          var bar = beatPosition / 4;
          var beat = newPpq - bar * 4;
          var pos = new Position(bar, (int)(beat * 24));
          patchInfo.Pos = pos;

          if (voiceManager.EnableVoiceProcessing)
          {
            voiceManager.ProcessVoices();

            if (rootPatch.ConnectCallback != null)
            {
              rootPatch.ConnectCallback();
            }

            // allow post processing by derivative code
            OnVoicesProcessed();
          }

          offlineSamplePosition++;

          var note96 = pos.Note96;
          // On a new Note96 value, events and scheduling run at once and their counters reset, so
          // the periodic runs below count from this grid point.
          if (_last96Note != note96)
          {
            _currentEventProcessingCycle = 0;
            keyboardCallbackManager.Raise();
            midiCallbackManager.Raise();

            _currentSchedulerCycle = 0;
            _scheduler.ProcessScheduling();
            
            note96CallbackController.Raise();
          }

          _last96Note = note96;


          // the following are cheap operations in order to support UI bindings
          // ---------------------------------------------------------------------
          _currentUiBindingCycle++;
          // The counter is incremented before the test, so width N fires once every N frames.
          if (_currentUiBindingCycle >= _uiBindStepWidth)
          {
            _currentUiBindingCycle = 0;
            uiManager.RefreshBindings();
          }

          _currentUiSmoothingCycle++;
          if (_currentUiSmoothingCycle >= _uiSmoothStepWidth)
          {
            _currentUiSmoothingCycle = 0;
            uiManager.RefreshSmoothings();
          }

          _currentSchedulerCycle++;
          if (_currentSchedulerCycle >= _schedulerStepWidth)
          {
            _currentSchedulerCycle = 0;
            _scheduler.ProcessScheduling();
          }

          _currentEventProcessingCycle++;
          if (_currentEventProcessingCycle >= _eventProcessingStepWidth)
          {
            _currentEventProcessingCycle = 0;
            keyboardCallbackManager.Raise();
            midiCallbackManager.Raise();
          }
        }

        if (_audioRecorder.IsWriting)
        {
          // Channels 0 and 1 are read from the subclass once, after the whole buffer is rendered.
          var outputChannelSamples = Enumerable.Range(0, 2)
                                               .Select(GetOutputChannelSamples)
                                               .ToArray();
          _audioRecorder.Write(outputChannelSamples);
        }

        // Passes the frame count so the load is averaged per sample frame.
        _runtimeInfo.StopAudioPerformanceMeasure(SampleCountInCycle, sampleRate);
        _runtimeInfo.VoicesCount = voiceManager.VoicesCount;
      }
      catch (Exception e)
      {
        _userLogger.Log("Error in Voice Processing / Connect: " + e, false);
        _logger.ErrorException("Error in Voice Processing / Connect: ", e);

        // Later calls return early until an EnsembleRunningMessage sets IsRunning again.
        IsRunning = false;
        _ensembleRunner.ReportRuntimeError(e);
      }
    }

    private int _lastAudioThreadId = -1;

    /// <summary>
    /// Called once per frame after voices and the connect callback, only while voice processing is
    /// enabled.
    /// </summary>
    protected abstract void OnVoicesProcessed();
    protected abstract double[] GetOutputChannelSamples(int channel);
  }
}
