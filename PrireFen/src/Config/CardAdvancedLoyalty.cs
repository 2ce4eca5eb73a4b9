/*
 * Holds an authorization header value and URL, both defaulting to empty.
 */
namespace PrireFen.Config;

public record CardAdvancedLoyalty
{
	public string AuthorizationHeader { get; set; } = string.Empty;

	public string Url { get; set; } = string.Empty;
}
