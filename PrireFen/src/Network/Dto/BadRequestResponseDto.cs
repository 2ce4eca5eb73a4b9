/*
 * Error body of a 400 response; ErrorMessage replaces the exception text.
 */
namespace PrireFen.Network.Dto;

internal record BadRequestResponseDto(string ErrorMessage);
