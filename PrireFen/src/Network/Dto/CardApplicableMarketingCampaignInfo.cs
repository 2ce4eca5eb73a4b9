using System;
using PrireFen.Entities;

namespace PrireFen.Network.Dto;

/// <summary>
///  Маркетинговая кампания, которая применяется от карты лояльности
/// </summary>
internal sealed class CardApplicableMarketingCampaignInfo
{
	/// <summary>
	///  Id кампании
	/// </summary>
	public Guid Id { get; set; }

	/// <summary>
	///  Id кошелька
	/// </summary>
	public Guid WalletId { get; set; }

	/// <summary>
	///  Тип программы. явялется ли данная кампания, скидочной или бонусной
	/// </summary>
	public ProgramType ProgramType { get; set; }

	/// <summary>
	///  Границы оплаты. Сколько можно списать бонусов от кошелька
	/// </summary>
	public PaymentLimit PaymentLimit { get; set; } = new PaymentLimit();
}
