/*
 * Credential plus search scope, sent as AuthData when finding a guest or fetching wallets.
 */
namespace PrireFen.Network.Dto
{
    internal sealed record AuthDataDto(string Credential, UserSearchScope SearchScope);
}
