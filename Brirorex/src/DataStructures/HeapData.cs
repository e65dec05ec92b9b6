/*
 * Heap entry ordered by a double key; CompareTo casts the other object to HeapNode, so any other
 * type throws.
 */
using System;

namespace Brirorex.DataStructures
{
    class HeapData : HeapNode, IComparable
    {
        public double Key { get; set; }
        
        public int CompareTo(object obj)
        {
            HeapNode x = (HeapNode)obj;
            return Key.CompareTo(x.Key);
        }
        public HeapData(double k)
        {
            Key = k;
        }
    }
}
