/*
 * Names four program kinds: deposit, bonus, product and discount.
 */
namespace PrireFen.Entities
{
    public enum ProgramType
    {
        Deposit, Bonus, Product, Discount
    }
}
