/*
 * Client first name, last name and phone, without any card number.
 */
namespace PrireFen.Network.Dto;

internal record CardAdvancedResult(string FirstName, string LastName, string Phone);
