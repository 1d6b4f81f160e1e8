/*
 * Weighted card deck asset: count[i] is the number of copies of cards[i], so count needs an entry
 * for every card.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MapCardDeckSpec : ScriptableObject
{
    public List<MapCardSpec> cards;
    public List<int> count;

    int _countTotal;
    public int countTotal { get { return _countTotal; } }

    /// <summary>
    /// The total only sizes the pool in PickRandom; it is not recomputed if count changes later.
    /// </summary>
    public void OnEnable()
    {
        _countTotal = 0;
        for (int i = 0; i < count.Count; i++)
        {
            _countTotal += count[i];
        }
    }

    /// <summary>
    /// Builds a pool with each card passing the filter repeated count[i] times, e.g. counts 3 and 1
    /// give A, A, A, B, then picks from it with the list's PickRandom extension. A null filter
    /// admits every card.
    /// </summary>
    public MapCardSpec PickRandom(MapCardSpecFilter cardSpecFilter = null)
    {
        List<MapCardSpec> cardSpecsFiltered = new List<MapCardSpec>(_countTotal);

        for (int i = 0; i < cards.Count; i++)
        {
            if (cardSpecFilter != null && !cardSpecFilter(cards[i]))
                continue;
            
            for (int j = 0; j < count[i]; j++)
            {
                cardSpecsFiltered.Add(cards[i]);
            }
        }

        return cardSpecsFiltered.PickRandom();
    }
}
