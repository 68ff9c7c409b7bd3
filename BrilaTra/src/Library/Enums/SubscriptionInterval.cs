/*
 * Subscription periods, numbered 0, 1 and 2 in declaration order.
 */
namespace BrilaTra.Library.Enums
{
    public enum SubscriptionInterval
    {
        Weekly,
        Monthly,
        Yearly
    }
}
