/*
 * Writes each channel to its own mono 32-bit float WAV file. Each file name gets a two-digit
 * channel suffix such as "-CH00.wav" and "-CH01.wav".
 */
using NAudio.Wave;
using System;
using System.Collections.Generic;

namespace Rendaro.Recording
{
    class MultiChannelWaveFileWriter : IDisposable
    {
        private readonly List<WaveFileWriter> _writers = new List<WaveFileWriter>();

        public MultiChannelWaveFileWriter(int sampleRate, int channelCount, string fileNameWithoutExtension)
        {
            for (var channelIndex = 0; channelIndex < channelCount; channelIndex++)
                _writers.Add(new WaveFileWriter(fileNameWithoutExtension + "-CH" + channelIndex.ToString("D2") + ".wav", WaveFormat.CreateIeeeFloatWaveFormat(sampleRate, 1)));
        }

        public void Write(double[][] channelValues)
        {
            if (channelValues.Length != _writers.Count) throw new Exception("Channel cound mismatch.");

            for (var channelIndex = 0; channelIndex < channelValues.Length; channelIndex++)
            {
                var channel = channelValues[channelIndex];
                var writer = _writers[channelIndex];
                // Each channel is written independently, so channels may differ in length. The
                // flush after every block pushes the samples and the updated header sizes to disk.
                writer.WriteSamples(Array.ConvertAll(channel, d => (float)d), 0, channel.Length);
                writer.Flush();
            }
        }

        public void Dispose()
        {
            _writers.ForEach(it => it.Dispose());
            // Clearing the list keeps a second Dispose from disposing the writers again.
            _writers.Clear();
        }

    }
}
