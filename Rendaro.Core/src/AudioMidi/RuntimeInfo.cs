/*
 * Measures audio and UI CPU load and publishes the voice count. Audio load is average time per
 * sample divided by the sample period: 1 ms for 441 samples at 44100 Hz gives about 0.1. UI load
 * is the previous UI cycle's duration divided by the wall time between two consecutive starts.
 */
using System;
using System.Diagnostics;

namespace Rendaro.AudioMidi
{
  public sealed class RuntimeInfo
  {
    private readonly Stopwatch _audioPerformanceStopwatch = new Stopwatch();
    private readonly Stopwatch _uiPerformanceStopwatch = new Stopwatch();

    private DateTime _lastUiStart;
    private double _lastUiCycleTime;

    public event Action VoicesCountChanged;

    public double AudioCpuLoad { get; private set; }
    public double UiCpuLoad { get; private set; }

    private int _voicesCount;
    public int VoicesCount {
      get {
        return _voicesCount;
      }
      set {
        _voicesCount = value;
        // Fires on every assignment, even when the count is unchanged; ProcessAudio assigns once
        // per buffer.
        if (VoicesCountChanged != null)
          VoicesCountChanged();
      }
    }

    public void StartAudioPerformanceMeasure()
    {
      _audioPerformanceStopwatch.Restart();
    }

    public void StopAudioPerformanceMeasure(int cycles, double sampleRate)
    {
      _audioPerformanceStopwatch.Stop();
      // A zero cycle count gives infinity or NaN, because this is double division and does not
      // throw.
      var avgElapsedSec = _audioPerformanceStopwatch.Elapsed.TotalSeconds / cycles;
      var targetDuration = 1.0 / sampleRate;
      AudioCpuLoad = avgElapsedSec / targetDuration;
    }


    public void StartUiPerformanceMeasure()
    {
      // On the first call _lastUiStart is its default value, so the elapsed time is huge and the
      // load is near zero.
      var outerElapsedMs = (DateTime.Now - _lastUiStart).TotalMilliseconds;
      UiCpuLoad = _lastUiCycleTime / outerElapsedMs;
      _lastUiStart = DateTime.Now;
      _uiPerformanceStopwatch.Restart();
    }


    public void StopUiPerformanceMeasure()
    {
      _uiPerformanceStopwatch.Stop();
      // ElapsedMilliseconds is a whole number, so UI cycles under 1 ms count as zero.
      _lastUiCycleTime = _uiPerformanceStopwatch.ElapsedMilliseconds;
    }
  }
}
