/*
 * Holds a client's name, phone and card number. It is built either from an authorization result,
 * which copies the card number, or from an advanced card result, which leaves CardNumber null.
 */
using PrireFen.Network.Dto;
using Waiter.Shared.Domain;

namespace PrireFen.Entities;

public class Card5Client
{
	public string? FirstName { get; set; }

	public string? SecondName { get; set; }

	public string? Phone { get; set; }

	public string? CardNumber { get; set; }

	public Card5Client() { }

	internal Card5Client(AuthorizeResult authorizeResult)
	{
		FirstName = authorizeResult.UserData.Name;
		SecondName = authorizeResult.UserData.LastName;
		Phone = authorizeResult.UserData.Phone;
		CardNumber = authorizeResult.CardNumber;
	}

	internal Card5Client(CardAdvancedResult cardAdvancedResult)
	{
		FirstName = cardAdvancedResult.FirstName;
		SecondName = cardAdvancedResult.LastName;
		Phone = cardAdvancedResult.Phone;
	}
}
