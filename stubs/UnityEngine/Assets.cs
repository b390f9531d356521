// Stand-in for Unity's assets and simple components: Texture2D, Sprite, TextAsset, AudioClip, AudioSource,
// ParticleSystem, MeshRenderer, Material, Canvas (not the engine; a small player loop so the game runs under .NET).
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class Texture : Object
{
    public int width { get; protected set; }
    public int height { get; protected set; }
}

public sealed class Texture2D : Texture
{
    public Texture2D(int width, int height) { this.width = width; this.height = height; }

    // Reads the real size from the PNG IHDR chunk or the JPEG SOF marker; pixels are not decoded.
    public bool LoadImage(byte[] d)
    {
        int Be16(int i) => d[i] << 8 | d[i + 1];
        if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
        {
            width = Be16(16) << 16 | Be16(18);
            height = Be16(20) << 16 | Be16(22);
            return true;
        }
        for (int i = 2; d.Length > 4 && d[0] == 0xFF && d[1] == 0xD8 && i + 9 < d.Length;)
        {
            int m = d[i + 1];
            if (d[i] != 0xFF || m == 0xFF) i++;
            else if (m == 0x01 || (m >= 0xD0 && m <= 0xD8)) i += 2;
            else if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC) { height = Be16(i + 5); width = Be16(i + 7); return true; }
            else i += 2 + Be16(i + 2);
        }
        width = height = 8;
        return false;
    }
}

public sealed class Sprite : Object
{
    public Texture2D texture { get; private set; }
    public Rect rect { get; private set; }
    public Vector2 pivot { get; private set; }
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
        new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), name = texture.name };
}

public sealed class TextAsset : Object
{
    public TextAsset(string text) { this.text = text; }
    public string text { get; }
}

public sealed class AudioClip : Object
{
    float[] data;
    public int samples { get; private set; }
    public int channels { get; private set; }
    public int frequency { get; private set; }
    public float length => (float)samples / frequency;
    /// <summary>
    /// The stream flag is ignored, and every clip keeps all of its samples in memory.
    /// </summary>
    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip
    { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
    public bool SetData(float[] d, int offsetSamples) { Array.Copy(d, 0, data, offsetSamples * channels, Math.Min(d.Length, data.Length - offsetSamples * channels)); return true; }
    public bool GetData(float[] d, int offsetSamples) { Array.Copy(data, offsetSamples * channels, d, 0, Math.Min(d.Length, data.Length - offsetSamples * channels)); return true; }
}

// Silent: isPlaying stays true for the clip's length (unscaled time), or until Stop when looping.
public sealed class AudioSource : Behaviour
{
    public AudioClip clip;
    public bool loop;
    public float volume = 1f;
    [NonSerialized] bool playing, paused;
    [NonSerialized] double startedAt, pausedAt;
    public bool isPlaying => playing && !paused && clip != null && (loop || Time.unscaledTimeD - startedAt < clip.length);
    public void Play() { playing = true; paused = false; startedAt = Time.unscaledTimeD; }
    public void Pause() { if (isPlaying) { paused = true; pausedAt = Time.unscaledTimeD; } }
    public void UnPause() { if (paused) { paused = false; startedAt += Time.unscaledTimeD - pausedAt; } }
    public void Stop() => playing = paused = false;
    /// <summary>
    /// This does nothing here and leaves isPlaying unchanged, whereas Unity plays the clip once on
    /// top of the current one.
    /// </summary>
    public void PlayOneShot(AudioClip c) { }
}

public sealed class ParticleSystem : Component
{
    /// <summary>
    /// This stays true until Stop, whereas Unity's turns false on its own once a non-looping system
    /// has finished.
    /// </summary>
    public bool isPlaying { get; private set; }
    public void Play() => isPlaying = true;
    public void Stop() => isPlaying = false;
}

public sealed class Material : Object
{
    readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
    public void SetTexture(string name, Texture value) => textures[name] = value;
    public Texture GetTexture(string name) => textures.TryGetValue(name, out var t) ? t : null;
}

public class Renderer : Component
{
    [NonSerialized] Material instance;
    /// <summary>
    /// Unity returns a per-renderer copy of the shared material; here it is a new, empty Material
    /// when none was set.
    /// </summary>
    public Material material { get => instance ??= new Material(); set => instance = value; }
}

public sealed class MeshRenderer : Renderer { }

public sealed class Canvas : Behaviour
{
    public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
}
