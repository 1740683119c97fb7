/// <summary>
/// Holds one static flag, shouldAllowBackbutton, which stays false until something sets it.
/// </summary>
public class SubscriptionOffer1
{
    public static bool shouldAllowBackbutton;
}
