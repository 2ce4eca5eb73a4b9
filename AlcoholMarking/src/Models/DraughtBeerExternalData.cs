/*
 * Draught beer lines for an order, saved as its external data.
 */
using System.Collections.Generic;

namespace AlcoholMarking.Models;

internal record DraughtBeerExternalData(List<DraughtBeerItem> Items);
