// Stand-in for the FMOD core API's types that the scripts use (FMOD namespace): results, 3D attributes
// and the FFT DSP, whose spectrum is all zeros because nothing sounds.
using System;
using System.Runtime.InteropServices;

namespace FMOD
{
    public enum RESULT { OK, ERR_INVALID_HANDLE, ERR_INVALID_PARAM }

    public struct VECTOR
    {
        public float x, y, z;
    }

    public struct ATTRIBUTES_3D
    {
        public VECTOR position;
        public VECTOR velocity;
        public VECTOR forward;
        public VECTOR up;
    }

    /// <summary>The FFT DSP's parameter indices.</summary>
    public enum DSP_FFT { SPECTRUMDATA }

    /// <summary>
    /// The FFT DSP's spectrum data as getParameterData hands it out: a header in unmanaged memory that
    /// Marshal.PtrToStructure reads, pointing at numchannels rows of length floats.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DSP_PARAMETER_FFT
    {
        public int length;
        public int numchannels;
        IntPtr data;

        public float[][] spectrum
        {
            get
            {
                var rows = new float[numchannels][];
                for (int c = 0; c < numchannels; c++)
                {
                    rows[c] = new float[length];
                    if (data != IntPtr.Zero) Marshal.Copy(IntPtr.Add(data, c * length * sizeof(float)), rows[c], 0, length);
                }
                return rows;
            }
        }

        internal static IntPtr Silent(int channels, int length)
        {
            int header = Marshal.SizeOf<DSP_PARAMETER_FFT>();
            int size = header + channels * length * sizeof(float);
            IntPtr block = Marshal.AllocHGlobal(size);
            Marshal.Copy(new byte[size], 0, block, size);
            var fft = new DSP_PARAMETER_FFT { length = length, numchannels = channels, data = IntPtr.Add(block, header) };
            Marshal.StructureToPtr(fft, block, false);
            return block;
        }
    }

    /// <summary>
    /// A DSP unit. The code only reads the spectrum of an FFT DSP that it never creates, so every DSP
    /// here answers as that FFT: a stereo mix of silence, 2048 entries per channel, all zero.
    /// </summary>
    public struct DSP
    {
        internal const int Channels = 2, WindowSize = 2048;
        static IntPtr spectrumData;

        public RESULT getParameterData(int index, out IntPtr data, out uint length)
        {
            if (index != (int)DSP_FFT.SPECTRUMDATA)
            {
                data = IntPtr.Zero;
                length = 0;
                return RESULT.ERR_INVALID_PARAM;
            }
            // The block is the DSP's own memory and stays valid, as the caller reads it after this returns.
            if (spectrumData == IntPtr.Zero) spectrumData = DSP_PARAMETER_FFT.Silent(Channels, WindowSize);
            data = spectrumData;
            length = (uint)Marshal.SizeOf<DSP_PARAMETER_FFT>();
            return RESULT.OK;
        }
    }
}
