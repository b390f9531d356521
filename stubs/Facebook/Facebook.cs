// Stand-in for the Facebook SDK (Facebook.Unity): imported by the game, nothing of it is used.
namespace Facebook.Unity
{
    public static class FB { }
}
