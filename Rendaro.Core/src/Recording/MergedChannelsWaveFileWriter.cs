/*
 * Writes multichannel audio into one interleaved 32-bit float WAV file, converting each double
 * sample to float.
 */
using NAudio.Wave;
using System;

namespace Rendaro.Recording
{
    class MergedChannelsWaveFileWriter : IDisposable
    {
        private readonly int _channelCount;
        private readonly WaveFileWriter _writer;

        public MergedChannelsWaveFileWriter(int sampleRate, int channelCount, string fileNameWithoutExtension)
        {
            _channelCount = channelCount;
            _writer = new WaveFileWriter(fileNameWithoutExtension + ".wav", WaveFormat.CreateIeeeFloatWaveFormat(sampleRate, channelCount));
        }

        public void Write(double[][] channelValues)
        {
            if (channelValues.Length != _channelCount) throw new Exception("Channel cound mismatch.");

            // The sample count comes from the first channel, so a shorter channel makes indexing
            // throw. Frames are interleaved, so stereo is written as L0 R0 L1 R1.
            var sampleCount = channelValues[0].Length;
            for (var sampleIndex = 0; sampleIndex < sampleCount; sampleIndex++)
            {
                for (var channelIndex = 0; channelIndex < _channelCount; channelIndex++)
                    _writer.WriteSample((float)channelValues[channelIndex][sampleIndex]);
            }
        }

        public void Dispose()
        {
            // Disposing the NAudio writer finalizes the WAV header lengths.
            _writer.Dispose();
        }
    }
}
