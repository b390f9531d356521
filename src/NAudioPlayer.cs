// Decodes MP3 bytes to an AudioClip with NAudio's MP3 reader and the managed NLayer frame decompressor.
using System;
using System.IO;
using NAudio.Wave;
using UnityEngine;

public static class NAudioPlayer
{
    public static AudioClip FromMp3Data(byte[] data)
    {
        using (var reader = new Mp3FileReaderBase(new MemoryStream(data), format => new NLayerFrameDecompressor(format)))
        {
            var pcm = new MemoryStream();
            reader.CopyTo(pcm);
            float[] samples = new float[pcm.Length / 4];
            Buffer.BlockCopy(pcm.GetBuffer(), 0, samples, 0, samples.Length * 4);
            int channels = reader.WaveFormat.Channels;
            AudioClip clip = AudioClip.Create("mp3", samples.Length / channels, channels, reader.WaveFormat.SampleRate, false);
            clip.SetData(samples, 0);
            return clip;
        }
    }
}
