using System;

namespace PrireFen.Network.Dto;

/// <summary>
///  Возможная оплата бонусами от кошелька
/// </summary>
internal sealed class WalletPayment
{
	/// <summary>
	///  Id кошелька
	/// </summary>
	public Guid WalletId { get; set; }

	/// <summary>
	///  Сумма
	/// </summary>
	public decimal Sum { get; set; }

	public override string ToString()
	{
		// Format uses the current culture, so Sum may print with a comma separator.
		return String.Format("WalletId:{0} Sum:{1}", WalletId, Sum);
	}
}
