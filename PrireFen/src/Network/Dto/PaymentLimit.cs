using System;

namespace PrireFen.Network.Dto;

/// <summary>
///  Границы оплаты. Сколько можно списать бонусов от кошелька
/// </summary>
internal sealed class PaymentLimit
{
	/// <summary>
	///  Минимальная граница
	/// </summary>
	public decimal MinSum { get; set; }

	/// <summary>
	///  Максимальная граница
	/// </summary>
	public decimal MaxSum { get; set; }

	/// <summary>
	/// Text for logs, e.g. MinSum:0 MaxSum:150.5, with decimals in the current culture.
	/// </summary>
	public override string ToString()
	{
		return String.Format("MinSum:{0} MaxSum:{1}", MinSum, MaxSum);
	}
}
