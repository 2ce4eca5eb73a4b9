namespace PrireFen.Network.Dto
{
    /// <summary>
    /// Values are implicit, 0 to 3 in this order; reordering shifts them.
    /// </summary>
    public enum OrderItemType
    {
        ProductItem,    //Обычный продукт
        CompoundItem,   //Составной продукт
        Modifier,       //Модификатор
        CommonModifier, //Глобальный модификатор  
    }
}
