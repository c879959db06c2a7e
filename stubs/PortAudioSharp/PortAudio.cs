// Stand-in for the PortAudioSharp binding, which no package registry serves: a thin P/Invoke
// binding to the PortAudio C library (portaudio.dll on Windows, libportaudio.so.2 on Linux), with
// the members Rendaro calls. Sizes follow the C API on Windows, where unsigned long has 32 bits.
using System;
using System.Runtime.InteropServices;

namespace PortAudioSharp
{
    public static class PortAudio
    {
        private const string Library = "portaudio";

        [StructLayout(LayoutKind.Sequential)]
        public struct PaDeviceInfo
        {
            public int structVersion;
            [MarshalAs(UnmanagedType.LPStr)]
            public string name;
            public int hostApi;
            public int maxInputChannels;
            public int maxOutputChannels;
            public double defaultLowInputLatency;
            public double defaultLowOutputLatency;
            public double defaultHighInputLatency;
            public double defaultHighOutputLatency;
            public double defaultSampleRate;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct PaStreamParameters
        {
            public int device;
            public int channelCount;
            public uint sampleFormat;
            public double suggestedLatency;
            public IntPtr hostApiSpecificStreamInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct PaStreamCallbackTimeInfo
        {
            public double inputBufferAdcTime;
            public double currentTime;
            public double outputBufferDacTime;
        }

        /// <summary>
        /// Names none of PortAudio's status bits, such as input or output underflow and overflow; a
        /// received value keeps its raw bits.
        /// </summary>
        [Flags]
        public enum PaStreamCallbackFlags : uint
        {
        }

        /// <summary>
        /// Only paContinue is named here; PortAudio also takes paComplete (1) and paAbort (2) to
        /// end a stream from its callback.
        /// </summary>
        public enum PaStreamCallbackResult
        {
            paContinue = 0
        }

        public const int paNoDevice = -1;
        public const uint paFloat32 = 0x00000001;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate PaStreamCallbackResult PaStreamCallbackDelegate(IntPtr input, IntPtr output, uint frameCount,
            ref PaStreamCallbackTimeInfo timeInfo, PaStreamCallbackFlags statusFlags, IntPtr userData);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Pa_Initialize();

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Pa_Terminate();

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Pa_GetDeviceCount();

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Pa_GetDefaultInputDevice();

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Pa_GetDefaultOutputDevice();

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr Pa_GetDeviceInfo(int device);

        /// <summary>
        /// A null parameter array passes no parameters for that direction.
        /// </summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Pa_OpenStream(out IntPtr stream, PaStreamParameters[] inputParameters, PaStreamParameters[] outputParameters,
            double sampleRate, uint framesPerBuffer, uint streamFlags, PaStreamCallbackDelegate streamCallback, IntPtr userData);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Pa_StartStream(IntPtr stream);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Pa_StopStream(IntPtr stream);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Pa_CloseStream(IntPtr stream);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr Pa_GetErrorText(int errorCode);

        public static PaDeviceInfo GetDeviceInfo(int device)
        {
            return (PaDeviceInfo)Marshal.PtrToStructure(Pa_GetDeviceInfo(device), typeof(PaDeviceInfo));
        }

        /// <summary>
        /// Throws on a negative PortAudio result, with PortAudio's text for it.
        /// </summary>
        public static int Check(int result)
        {
            if (result < 0)
                throw new Exception("PortAudio: " + Marshal.PtrToStringAnsi(Pa_GetErrorText(result)));
            return result;
        }
    }
}
