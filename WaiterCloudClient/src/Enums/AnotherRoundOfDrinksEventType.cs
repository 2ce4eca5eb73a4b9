namespace WaiterCloudClient.Enums;

/// <summary>
/// What happened to an offer of another round of drinks.
/// </summary>
public enum AnotherRoundOfDrinksEventType
{
    Offered,
    Accepted,
    Declined
}
