// NAudio MP3 frame decompressor over NLayer's managed decoder (NAudio's own one needs Windows' ACM).
using System.IO;
using NAudio.Wave;
using NLayer;

public class NLayerFrameDecompressor : IMp3FrameDecompressor
{
    /// <summary>
    /// One decoder serves the whole stream, so the state it keeps between frames carries from each
    /// DecompressFrame call to the next until Reset clears it.
    /// </summary>
    readonly MpegFrameDecoder decoder = new MpegFrameDecoder();
    /// <summary>
    /// One reader is reused for every frame; each DecompressFrame call repoints it, so it only ever
    /// describes the frame being decoded.
    /// </summary>
    readonly FrameReader frame = new FrameReader();

    public NLayerFrameDecompressor(WaveFormat mp3Format)
    {
        // The output is 32-bit float at the MP3's own rate and channel count, matching the float
        // samples NLayer writes into dest.
        OutputFormat = WaveFormat.CreateIeeeFloatWaveFormat(mp3Format.SampleRate, mp3Format.Channels);
    }

    public WaveFormat OutputFormat { get; }

    public int DecompressFrame(Mp3Frame mp3Frame, byte[] dest, int destOffset)
    {
        // Load must come first: it rewinds the bit reader to this frame's data before the decoder
        // pulls bits.
        frame.Load(mp3Frame);
        return decoder.DecodeFrame(frame, dest, destOffset);
    }

    public void Reset() => decoder.Reset();

    public void Dispose() { }

    // An NAudio frame seen as NLayer's IMpegFrame: the header fields and a bit reader over the frame's data.
    class FrameReader : IMpegFrame
    {
        Mp3Frame f;
        int offset, bits;
        ulong bucket;

        public void Load(Mp3Frame mp3Frame)
        {
            f = mp3Frame;
            Reset();
        }

        public int SampleRate => f.SampleRate;
        /// <summary>
        /// These are bits 2 and 3 of the third header byte: for 0x94 (1001 0100), shifting by 2
        /// gives 0x25 and masking with 3 leaves index 1.
        /// </summary>
        public int SampleRateIndex => (f.RawData[2] >> 2) & 3;
        public int FrameLength => f.FrameLength;
        public int BitRate => f.BitRate;
        public NLayer.MpegVersion Version => f.MpegVersion == NAudio.Wave.MpegVersion.Version1 ? NLayer.MpegVersion.Version1
            : f.MpegVersion == NAudio.Wave.MpegVersion.Version2 ? NLayer.MpegVersion.Version2 : NLayer.MpegVersion.Version25;
        /// <summary>
        /// For example, NAudio's Layer3 value of 1 becomes 4 - 1 = 3.
        /// </summary>
        public NLayer.MpegLayer Layer => (NLayer.MpegLayer)(4 - (int)f.MpegLayer); // NAudio counts Layer3 = 1
        public MpegChannelMode ChannelMode => (MpegChannelMode)(int)f.ChannelMode;
        public int ChannelModeExtension => f.ChannelExtension;
        public int SampleCount => f.SampleCount;
        public int BitRateIndex => f.BitRateIndex;
        public bool IsCopyrighted => f.Copyright;
        public bool HasCrc => f.CrcPresent;
        /// <summary>
        /// No CRC is checked here, so every frame is reported as intact.
        /// </summary>
        public bool IsCorrupted => false;

        public void Reset()
        {
            // Data starts after the 4-byte header, or after 6 bytes when a 2-byte CRC follows the
            // header.
            offset = f.CrcPresent ? 6 : 4;
            bits = 0;
            bucket = 0;
        }

        /// <summary>
        /// Bits are read most significant first. Whole bytes shift into the bottom of bucket until
        /// at least count unread bits are there, then the top count of them are masked out. With
        /// data 0xAB, ReadBits(4) loads one byte and returns 0xA, and the next ReadBits(4) returns
        /// 0xB without loading another byte. Reading past the frame's data throws
        /// EndOfStreamException.
        /// </summary>
        public int ReadBits(int count)
        {
            while (bits < count)
            {
                if (offset == f.RawData.Length) throw new EndOfStreamException();
                bucket = (bucket << 8) | f.RawData[offset++];
                bits += 8;
            }
            bits -= count;
            return (int)((bucket >> bits) & ((1UL << count) - 1));
        }
    }
}
