/*
 * Data-contract body with one required sum field. ToString prints the sum in invariant culture, so
 * 12.50 gives "12.50" whatever the locale.
 */
using System.Globalization;
using System.Runtime.Serialization;

namespace PrireFen.Network.Dto;

[DataContract(Name = "refill")]
internal sealed class Refill
{
	public Refill(decimal sum) => Sum = sum;

	[DataMember(IsRequired = true, Name = "sum")]
	public decimal Sum { get; private set; }

	public override string ToString() => Sum.ToString(CultureInfo.InvariantCulture);
}
