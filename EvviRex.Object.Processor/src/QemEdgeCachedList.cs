using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace EvviRex.Object.Processor
{
    /// <summary>
    /// We cache the list of the edges with minimum error.
    /// 
    /// The algorithm works by selecting an edge to contract in each
    /// iteration and updating the priority queue to reflect changes
    /// in the search graph. Provided that error updates caused by
    /// each contraction is done locally, we only need to update the error
    /// of edges connected to the contracted edge.  Since each edge is
    /// on average adjacent to a constant number of other neighborhood edges
    /// (for reasonable meshes), the queue update time is O(1).
    /// 
    /// Garland, Heckbert
    /// </summary>
    public class QemEdgeCachedList : IEnumerable
    {
        private double _frontRegenerateThreshold = 0;
        private readonly HashSet<QemEdge> _edges = [];
        private List<QemEdge> _front;
        private bool _frontRequiresUpdate = true;


        public void Add(QemEdge edge)
        {
            _edges.Add(edge);
        }

        public void Remove(QemEdge edge)
        {
            _edges.Remove(edge);

            // Removing an edge from the cache keeps later picks from returning a contracted edge.
            if (!_frontRequiresUpdate && _front.Contains(edge))
                _front.Remove(edge);
        }

        public bool TryGetValue(QemEdge equalValue, out QemEdge actualValue)
        {
            return _edges.TryGetValue(equalValue, out actualValue);
        }

        public int Count => _edges.Count;

        public QemEdge GetMinErrorEdge()
        {
            if (_frontRequiresUpdate || (_front.Count == 0))
            {
                //// Find the top 41 elements with minimum error
                _front = [.. _edges.OrderBy(edge => edge.Error).Take(41)];
                // This throws when the set is empty, so callers must check Count first.
                _frontRegenerateThreshold = _front[^1].Error;
                if (_front.Count > 1)
                    _front.RemoveAt(_front.Count - 1);
                _frontRequiresUpdate = false;
            }

            // The cache is not re-sorted after error updates, so the first entry is the lowest
            // only as of the last rebuild.
            QemEdge front = _front[0];

            if (front.Error <= _frontRegenerateThreshold)
                return front;

            _frontRequiresUpdate = true;
            return GetMinErrorEdge();
        }

        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return _edges.GetEnumerator();
        }

        #endregion
    }
}
