/*
 * Binary heap of HeapNode entries ordered by CompareTo: with MinHeap the root is the smallest
 * key, with MaxHeap the largest. Device3D_base keeps one per sliding-window figure and deletes a
 * sample's key again when the sample leaves the window.
 */
using System.Collections.Generic;
using Brirorex.DataStructures;

namespace Brirorex.Helpers.CustomCollections
{
    internal class Heap
    {
        public enum HeapProperty { MinHeap, MaxHeap }

        private readonly List<HeapNode> nodes = new List<HeapNode>();
        private readonly HeapProperty property;

        public Heap(IEnumerable<HeapNode> initialNodes = null, HeapProperty property = HeapProperty.MinHeap)
        {
            this.property = property;
            if (initialNodes != null)
                foreach (HeapNode node in initialNodes)
                    HeapInsert(node);
        }

        public void HeapInsert(HeapNode node)
        {
            nodes.Add(node);
            SiftUp(nodes.Count - 1);
        }

        /// <summary>
        /// Removes one node whose key equals the given node's; nothing when there is none.
        /// </summary>
        public void HeapDelete(HeapNode node)
        {
            int index = nodes.FindIndex(n => n.CompareTo(node) == 0);
            if (index < 0)
                return;

            int last = nodes.Count - 1;
            nodes[index] = nodes[last];
            nodes.RemoveAt(last);
            if (index < nodes.Count)
            {
                SiftUp(index);
                SiftDown(index);
            }
        }

        public HeapNode HeapPeekRoot()
        {
            return nodes[0];
        }

        /// <summary>
        /// True when a belongs above b: smaller in a MinHeap, larger in a MaxHeap.
        /// </summary>
        private bool Above(HeapNode a, HeapNode b)
        {
            int order = a.CompareTo(b);
            return property == HeapProperty.MinHeap ? order < 0 : order > 0;
        }

        private void SiftUp(int index)
        {
            while (index > 0)
            {
                int parent = (index - 1) / 2;
                if (!Above(nodes[index], nodes[parent]))
                    break;
                Swap(index, parent);
                index = parent;
            }
        }

        private void SiftDown(int index)
        {
            while (true)
            {
                int top = index;
                int left = 2 * index + 1;
                int right = left + 1;
                if (left < nodes.Count && Above(nodes[left], nodes[top]))
                    top = left;
                if (right < nodes.Count && Above(nodes[right], nodes[top]))
                    top = right;
                if (top == index)
                    return;
                Swap(index, top);
                index = top;
            }
        }

        private void Swap(int a, int b)
        {
            HeapNode temp = nodes[a];
            nodes[a] = nodes[b];
            nodes[b] = temp;
        }
    }
}
