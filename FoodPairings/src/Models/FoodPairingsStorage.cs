/*
 * Mutable container for a list of food pairings, starting empty.
 */
using System.Collections.Generic;

namespace FoodPairings.Models
{
    public class FoodPairingsStorage
    {
        public List<FoodPairing> FoodPairings { get; set; } = new List<FoodPairing>();
    }
}
