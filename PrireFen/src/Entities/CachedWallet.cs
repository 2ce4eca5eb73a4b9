using System;

namespace PrireFen.Entities;

/// <summary>
///  Кешированный кошелёк
/// </summary>
public class CachedWallet
{
	/// <summary>
	///  Id кошелька
	/// </summary>
	public Guid WalletId { get; set; }

	/// <summary>
	///  Максимально доступная сумма для оплаты
	/// </summary>
	public decimal MaxPayment { get; set; }

	/// <summary>
	///  Тип программы
	/// </summary>
	public ProgramType ProgramType { get; set; }
}
