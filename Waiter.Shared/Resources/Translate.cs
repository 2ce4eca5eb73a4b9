namespace Waiter.Shared.Resources;

/// <summary>
/// Texts shown to the user.
/// </summary>
public static class Translate
{
    /// <summary>
    /// {0} is the loyalty payment type, {1} the native card payment type.
    /// </summary>
    public const string TheUseOfPaymentTypeTogetherWithIsProhibited = "The use of payment type \"{0}\" together with \"{1}\" is prohibited.";
    public const string ClientWasNotFoundByTrackCard5 = "Client was not found by card or phone.";
    public const string CardNonSufficientFunds = "Card has non-sufficient funds.";
}
