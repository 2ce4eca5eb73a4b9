/*
 * Result of the authorize call: the matched user's data and their card number.
 */
namespace PrireFen.Network.Dto
{
    internal record AuthorizeResult(Card5UserData UserData, string CardNumber);
}
