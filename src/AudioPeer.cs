/*
 * Turns FMOD FFT spectrum data into twelve frequency bands, stored in static arrays for visual
 * effects to read. UpdateSpectrum copies the first channel's spectrum into _samples, then folds
 * those samples into _freqBand. GetBandMax returns the loudest band, scaled. The first instance
 * claims the static instance, and later copies destroy themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using FMODUnity;
using FMOD;
using UnityEngine.Events;
using UnityEngine.Networking;


public class AudioPeer : MonoBehaviour
{
    /// <summary>
    /// Holds 2048 samples; the bands below ask for 4097 in total, so the read loop checks the
    /// length before each index.
    /// </summary>
    public static float[] _samples = new float[1024*2];
    public static float[] _freqBand = new float[12];
    private FMOD.Studio.EventInstance musicInstance;
    FMOD.DSP fft;

    private const int WindowSize = 1024;
    public static AudioPeer instance;
    public static int testInt = 15;
    void Start()
    {
        if (!instance)
            instance = this;
        else
        {
            Destroy(gameObject);
            return;
        }
    }




    public float GetBandMax()
    {
        float max = 0;
        foreach(float band in _freqBand)
        {
            if(band > max)
            {
                max = band;

            }
        }
        // Returns the largest band times 10; because max starts at 0, all-zero or negative bands
        // give 0.
        return max * 10;
    }

    public void UpdateSpectrum()
    {
        GetSpectrumSource();
        MakeFrequencyBands();
    }

    IEnumerator upd()
    {
        WaitForSeconds wait = new WaitForSeconds(0.0231f);
        while (true)
        {
            UpdateSpectrum();
            yield return wait;
        }
    }

    void GetSpectrumSource()
    {
        IntPtr unmanagedData;
        uint length;
        fft.getParameterData((int)FMOD.DSP_FFT.SPECTRUMDATA, out unmanagedData, out length);
        // Copies the native FFT parameter block into a managed struct.
        FMOD.DSP_PARAMETER_FFT fftData = (FMOD.DSP_PARAMETER_FFT)Marshal.PtrToStructure(unmanagedData, typeof(FMOD.DSP_PARAMETER_FFT));

        float[][] channelSpectrum = fftData.spectrum;

        // Only channel 0 is copied, and all _samples.Length entries are read from it.
        if (fftData.numchannels > 0)
        {
            for (int j = 0; j < _samples.Length; j++)
            {
                _samples[j] = channelSpectrum[0][j];
            }
        }
    }

    void MakeFrequencyBands()
    {
        int count = 0;
        for (int i = 0; i < 12; i++)
        {
            float average = 0;
            // Band i takes 2^i samples, so bands double in width (1, 2, 4, and so on), and the
            // last band takes 2 extra.
            int sampleCount = (int)Mathf.Pow(2, i);

            if (i == 11)
            {
                sampleCount += 2;
            }

            for (int j = 0; j < sampleCount; j++)
            {
                if (_samples.Length > count)
                average += _samples[count] * (count + 1);
                count++;
            }

            // Divides by the running total of samples consumed so far, not by this band's size;
            // band 0 divides by 1 and band 1 by 3.
            average /= count;
            _freqBand[i] = average * 10;

        }
    }

}
