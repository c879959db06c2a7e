/*
 * Records audio to numbered stereo WAV files in the recordings directory. ReStart closes any open
 * file and opens a new one, and Write appends a block only while a file is open. Stop and Dispose
 * close the file. All of them take the same lock, so a block is never written to a writer that is
 * being replaced or disposed.
 */
using NAudio.Wave;
using System;
using System.IO;
using System.Linq;
using Rendaro.AudioMidi;
using Rendaro.Logging;

namespace Rendaro.Recording
{
    public class AudioRecorder : IDisposable
    {
        private readonly string _rootPath;
        private readonly Lazy<IAudioInfo> _audioInfo;
        private readonly IUserLogger _logger;
        private MergedChannelsWaveFileWriter _writer;

        public AudioRecorder(Env env)
        {
            _rootPath = env.RecordingsPath;
            if (!Directory.Exists(_rootPath))
                Directory.CreateDirectory(_rootPath);
        }

        public bool IsWriting => _writer != null;

        public void ReStart()
        {
            lock (this)
            {
                DisposeCurrentWriter();
                var fileNameWithoutExtension = Path.Combine(_rootPath, GetNextFileName());
                _logger.Log("Recording started: " + fileNameWithoutExtension, false);
                // The channel count is fixed at two, so every Write must pass exactly two channel
                // arrays. The sample rate is truncated to an int.
                _writer = new MergedChannelsWaveFileWriter((int) _audioInfo.Value.SampleRate, 2, fileNameWithoutExtension);
            }
        }

        public void Stop()
        {
            lock (this)
                DisposeCurrentWriter();
        }

        public void Write(double[][] channelValues)
        {
            lock (this)
            {
                if (IsWriting == false) return;
                _writer.Write(channelValues);
            }
        }

        private string GetNextFileName()
        {
            var dateTimeString = DateTime.Now.ToString("yyyy-MM-dd_");
            // Starts from the count of today's .wav files, then steps past any name already in
            // use, whatever its extension. Example: with "<date>_0000.wav" and "<date>_0002.wav"
            // present, the count is 2. "0002" is taken, so "<date>_0003" is returned and 0001
            // stays unused.
            var todaysCount = Directory.GetFiles(_rootPath).Select(Path.GetFileName)
                .Where(file => file.StartsWith(dateTimeString)).Where(it => it.EndsWith(".wav")).OrderBy(it => it).ToList().Count;
            while (Directory.GetFiles(_rootPath).Select(Path.GetFileName).Any(it => it.StartsWith(dateTimeString + todaysCount.ToString("D4"))))
                todaysCount++;
            return dateTimeString + todaysCount.ToString("D4");
        }

        private void DisposeCurrentWriter()
        {
            if (_writer == null) return;
            _logger.Log("Recording stopped.", false);
            _writer.Dispose();
            _writer = null;
        }

        public void Dispose()
        {
            lock (this)
                DisposeCurrentWriter();
        }
    }
}
