/*
 * Heap items carry a settable double Key and implement the non-generic IComparable.
 */
namespace Brirorex.DataStructures
{
    using System;


    interface HeapNode : IComparable
    {
        double Key { get; set; }
    }
}
