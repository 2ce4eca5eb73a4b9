/*
 * Immutable record carrying a terminal's identifying names and IDs together with its configured
 * food pairings.
 */
using System;
using System.Collections.Generic;

namespace WaiterCloudClient.Models;

public record FoodPairingsConfigurationDto(Guid TerminalId,
	string TerminalName,
	Guid DepartmentId,
	string CompanyName,
	IReadOnlyList<FoodPairingDto> FoodPairings,
	string RestaurantName,
	string TerminalsGroupName,
	Guid TerminalsGroupId);
