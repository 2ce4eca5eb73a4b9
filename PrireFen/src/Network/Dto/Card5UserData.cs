/*
 * First name, last name and phone copied into Card5Client.
 */
namespace PrireFen.Network.Dto;

internal sealed record Card5UserData(string Name, string LastName, string Phone);
