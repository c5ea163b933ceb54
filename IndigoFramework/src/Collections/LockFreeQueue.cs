#region

using System.Threading;

#endregion

namespace Indigo.Framework.Collections
{
    /// <summary>
    /// Simple, generic, lock-free queue for use in a single-producer, single-consumer
    /// threading scenario. Callbacks:
    /// http://msdn.microsoft.com/en-us/magazine/cc163473.aspx
    /// </summary>
    public class LockFreeQueue<T> where T : class
    {
        public LockFreeQueue()
        {
            // Head and tail start on one shared sentinel node. The queue is empty exactly when the
            // head node's Next is null, and the head node's own Value is never returned.
            FHead = FTail = new Node();
        }


        private volatile Node FHead;
        private volatile Node FTail;

        /// <summary>
        /// Peeks the current tail of the queue, moving it forwards as necessary.
        /// </summary>
        private Node GetTailAndCatchUp()
        {
            // The tail can lag behind the last node after another thread linked a node but has not
            // yet moved FTail. This loop advances it so the append below targets the real end.
            Node tail = FTail;
            Node next = tail.Next;

            while (next != null)
            {
                Interlocked.CompareExchange(ref FTail, next, tail);

                tail = FTail;
                next = tail.Next;
            }

            return tail;
        }

        /// <summary>
        /// Add to the tail of the queue
        /// </summary>
        /// <param name="item"></param>
        public void Enqueue(T item)
        {
            Node newNode = new Node();
            newNode.Value = item;

            Node tail;

            // spin until we win the race
            do
            {
                tail = GetTailAndCatchUp();
                newNode.Next = tail.Next;
            } while (Interlocked.CompareExchange(ref tail.Next, newNode, null) != null);

            // If this exchange fails, another thread has already moved the tail past this node, so
            // no retry is needed.
            Interlocked.CompareExchange(ref FTail, newNode, tail);
        }

        /// <summary>
        /// Dequeue from the head of the queue. If the queue is empty it will return the default
        /// value of T (null for reference types).
        /// </summary>
        public T Dequeue()
        {
            Node head;
            Node next;

            do
            {
                head = FHead;
                next = head.Next;
                if (next == null)
                {
                    return default(T);
                }

                // back out if we lose the race
            } while (Interlocked.CompareExchange(ref FHead, next, head) != head);

            // The node read as next becomes the new sentinel, so its Value stays referenced until
            // a later Dequeue moves past it.
            return next.Value;
        }

        public T Peek()
        {
            Node next = FHead.Next;
            if (next == null)
                return default(T);

            return next.Value;
        }

        public bool IsEmpty
        {
            get { return FHead.Next == null; }
        }

        private class Node
        {
            public T Value;
            public volatile Node Next;
        }
    }
}
