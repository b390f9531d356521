// The downloaded resources of the game steps, by step id.
using System.Collections.Generic;

public static class GameDataPool
{
    public static Dictionary<string, StepResources> resources = new Dictionary<string, StepResources>();
}

public class StepResources
{
    public Dictionary<string, List<AudioDetail>> allAudio = new Dictionary<string, List<AudioDetail>>();
}

public class AudioDetail
{
    public string url_Audio;
}
