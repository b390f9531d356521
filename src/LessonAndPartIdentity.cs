// The parts whose game data is loaded, with their step ids and load states.
using System.Collections.Generic;

public static class LessonAndPartIdentity
{
    public static List<PartIdentity> partIdentity = new List<PartIdentity>();
}

public class PartIdentity
{
    public int partIdentity;
    public List<int> listStepsId = new List<int>();
    public bool statusDoneDataPart;
    public bool statusDoneResources;
}
