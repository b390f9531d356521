// Stand-in for the app store's billing: always answers unpaid; only a test may set it otherwise.
public static class Billing
{
    public static bool Paid;
    public static bool Purchase(string productId) => Paid;
}
