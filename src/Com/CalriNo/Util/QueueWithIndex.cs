using System;
using System.Collections;
using System.Collections.Generic;

namespace Com.CalriNo.Util
{
    /// <summary>
    /// A List implementing a queue being indexable and enumerable in FIFO order.
    /// <para>The following methods are implementng a queue: <see cref="Enqueue"/> and <see cref="Dequeue"/>.</para>
    /// <para>The <see cref="Peek"/> method peeks at the head of the queue.
    /// As an extension a <see cref="PeekAt"/> method allows to peek at any index of the queue.</para>
    /// <para>As an additional (though useful and secure) access method a <see cref="PeekRange"/> is implemented.</para>
    /// <para>The <see cref="Poke"/> method peeks at the tail of the queue.</para>
    /// <para><see cref="DequeueRange"/> is an efficient way to get the first n elements.</para>
    /// <para>The <see cref="FindFirst"/> method searches the queue from head to tail with a custom predicate returning true on the first element satisfying it.</para>
    /// <para>Likewise the <see cref="FindLast"/> method will search the queue from tail to head with a custom predicate returning true on the first element satisfying it.
    /// That is on the last elemnt in the queue satisfying the predicate.</para>
    /// <para>The <see cref="Clear"/> method resets the queue to an empty state so it can be reused again effectively.</para>
    /// <para>The <see cref="TrimToSize"/> method reduces the queue's capacity to the size needed to contain the elements.</para>
    /// <para>The <see cref="Count"/> property corresponds to the number of elements in the queue.</para>
    /// <para><see cref="QueueWithIndex&lt;T&gt;"/> implements the implicit interfaces <see cref="IEnumerable"/> and <see cref="IEnumerable&lt;T&gt;"/>.</para>
    /// </summary>
    /// <typeparam name="T">Type of the elements of the queue.</typeparam>
    internal class QueueWithIndex<T> : System.Collections.Generic.IEnumerable<T>
    {
        /// <summary>
        /// Circular buffer: head is the slot of the first element, tail the next free slot, and
        /// size the element count. head == tail both when empty and when full, so in both cases the
        /// head &lt; tail tests take the two-part path, which still copies correctly.
        /// </summary>
        private T[] array;
        private int head;
        private int tail;
        private int size;
        private int growFactor = 2;
        /// <summary>
        /// Incremented by every modifying call. Enumerators, FindFirst and FindLast compare it to
        /// detect changes.
        /// </summary>
        private int version;

        /// <summary>
        /// Constructs a queue with to default capacity of 32.
        /// </summary>
        internal QueueWithIndex() : this(32) { }

        /// <summary>
        /// Constructs a queue with the initial capacity given.
        /// </summary>
        /// <param name="capacity">Initial capacity of the queue.</param>
        internal QueueWithIndex(int capacity)
        {
            // At least 1 because positions are taken modulo array.Length, which must never be 0.
            array = new T[Math.Max(1, capacity)];
        }

        /// <summary>
        /// Get the current size (Count elements) of the queue.
        /// </summary>
        internal int Count { get { return size; } }

        /// <summary>
        /// Enqueues element.
        /// This means the element given is appended to the queue's tail.
        /// </summary>
        /// <param name="element">Element to be enqueued.</param>
        internal void Enqueue(T element)
        {
            // Invalidate all Enumerators now, even if we won't add any elements
            version++;


            if (size == array.Length)
            {
                if (size == int.MaxValue) throw new InvalidOperationException("QueueWithIndex.Enqueue: the queue's size has reached int.MaxValue.");
                // Grows by growFactor and is capped at int.MaxValue, e.g. 32 becomes 64.
                int newLen = (int)Math.Min((long)int.MaxValue, (long)array.Length * (long)growFactor);
                setCapacity(newLen);
            }

            array[tail] = element;
            // tail wraps after the last slot, e.g. with length 8, tail 7 becomes 0.
            tail = (tail + 1) % array.Length;
            size++;
        }

        /// <summary>
        /// Dequeue the element at the head of the queue.
        /// This means that the returned element is removed from the queue.
        /// </summary>
        /// <returns>Element at the head of the queue.</returns>
        internal T Dequeue()
        {
            if (Count == 0) throw new InvalidOperationException("QueueWithIndex.Dequeue: queue is empty.");

            // Invalidate all Enumerators now
            version++;

            T element = array[head];
            // Clearing the slot drops the queue's reference so the element can be collected.
            array[head] = default(T);
            head = (head + 1) % array.Length;
            size--;
            return element;
        }

        /// <summary>
        /// Dequeue list of the elements given.
        /// This means that a list containing the specified number of elements starting at the head of the queue is returned.
        /// The elements are removed from the queue.
        /// </summary>
        /// <param name="count">Number of elements to be removed from the queue and returned.</param>
        /// <returns>List containing the specified number of elements starting at the head of the queue.</returns>
        internal T[] DequeueRange(int count)
        {
            if (count > size) throw new ArgumentOutOfRangeException("count", count, "QueueWithIndex.DequeueRange(int): count must be <= Count.");
            // Invalidate all Enumerators now
            version++;

            T[] element = new T[count];
            if (head < tail)
            {
                Array.Copy(array, head, element, 0, count);

                // Zero out the slots being popped.
                Array.Clear(array, head, count);
            } else
            {
                // Wrapped or full: take elements up to the array end, then the rest from slot 0.
                // For example, with length 8, head 6 and count 4, slots 6–7 and then 0–1 are
                // taken, and the new head is 2.
                int firstPartCount = Math.Min(count, array.Length - head);
                Array.Copy(array, head, element, 0, firstPartCount);
                Array.Clear(array, head, firstPartCount);
                if (firstPartCount < element.Length)
                {
                    Array.Copy(array, 0, element, firstPartCount, count - firstPartCount);
                    Array.Clear(array, 0, count - firstPartCount);
                }
            }
            head = (head + count) % array.Length;
            size -= count;
            return element;
        }
        

        /// <summary>
        /// Peek at the element at the head of the queue.
        /// This means this element will not be removed from the queue.
        /// </summary>
        /// <returns>Element at the head of the queue.</returns>
        internal T Peek()
        {
            if (Count == 0) throw new InvalidOperationException("QueueWithIndex.Peek: queue is empty.");
            return array[head];
        }

        /// <summary>
        /// Peek at the element at the specified index in the queue.
        /// This means this element will not be removed from the queue.
        /// </summary>
        /// <param name="index">Index of the element peeked at in the queue.</param>
        /// <returns>Element at the positin given in the queue.</returns>
        internal T PeekAt(int index)
        {
            // index is a position from the head, 0 being the head, not an array slot.
            if (index >= size) throw new ArgumentOutOfRangeException("index", index, "QueueWithIndex.Peek(int): index must be < Count.");
            return array[(head + index) % array.Length];
        }

        /// <summary>
        /// Copies the specified range of the queue to the target given.
        /// </summary>
        /// <param name="count">Number of elements to be copied from the queue.</param>
        /// <param name="target">QueueWithIndex the elements peeked at to be copied into.</param>
        internal void PeekRange(int count, QueueWithIndex<T> target)
        {
            if (count > size) throw new ArgumentOutOfRangeException("count", count, "QueueWithIndex.PeekRange(int): count must be < Count.");
            // A target array that is too small is replaced by one of exactly count slots.
            // Otherwise the target is cleared and keeps its capacity. Either way the target's
            // enumerators become invalid.
            if (target.array.Length < count)
            {
                target.version++;
                target.array = new T[count];
            } else
            {
                target.Clear();
            }
            if (head < tail)
            {
                Array.Copy(array, head, target.array, 0, count);
            } else
            {
                int firstPartCount = Math.Min(count, array.Length - head);
                Array.Copy(array, head, target.array, 0, firstPartCount);
                // Takes the remainder from slot 0. The amount is 0 when the first part already
                // held all elements.
                if (firstPartCount < target.array.Length) Array.Copy(array, 0, target.array, firstPartCount, count - firstPartCount);
            }
            target.head = 0;
            // tail wraps to 0 when the target array is exactly full.
            target.tail = count == target.array.Length ? 0 : count;
            target.size = count;
        }

        /// <summary>
        /// Poke at the element at the tail of the queue.
        /// This means this element will not be removed from the queue.
        /// </summary>
        /// <returns>Element at the tail of the queue.</returns>
        internal T Poke()
        {
            if (Count == 0) throw new InvalidOperationException("QueueWithIndex.Poke: queue is empty.");
            // The last element lies at head + size - 1 modulo length, so a tail that wrapped to 0
            // needs no special case.
            return array[(head + size - 1) % array.Length];
        }

        /// <summary>
        /// Rewrites the elements to start at slot 0. capacity must be at least size, or Array.Copy
        /// throws.
        /// </summary>
        private void setCapacity(int capacity)
        {
            version++;
            T[] newArray = new T[capacity];
            if (size > 0)
            {
                if (head < tail)
                {
                    Array.Copy(array, head, newArray, 0, size);
                }
                else
                {
                    Array.Copy(array, head, newArray, 0, array.Length - head);
                    Array.Copy(array, 0, newArray, array.Length - head, tail);
                }
            }
            array = newArray;
            head = 0;
            // When the new array is full, the next free slot wraps to 0.
            tail = (size == capacity) ? 0 : size;
        }

        /// <summary>
        /// Reduces the queue's capacity to the size needed to contain the elements.
        /// </summary>
        internal void TrimToSize()
        {
            // Max(1, size) keeps the modulo arithmetic valid on an empty queue.
            setCapacity(Math.Max(1, size));
        }

        /// <summary>
        /// Clears head and tail leaving a queue ready to be reused.
        /// </summary>
        internal void Clear()
        {
            version++;
            // Slots are cleared so that released elements can be collected. An empty queue takes
            // the else path and clears unused slots, which is harmless.
            if (head < tail)
            {
                Array.Clear(array, head, size);
            } else {
                Array.Clear(array, head, array.Length - head);
                Array.Clear(array, 0, tail);
            }
            head = 0;
            tail = 0;
            size = 0;
        }

        /// <summary>
        /// Copies the Queue elements to a new list, with the head of the queue located at the first element of the list.
        /// </summary>
        /// <returns>List containing copies of the queue's elements.</returns>
        internal T[] ToArray()
        {
            if (size == 0) return new T[0];
            T[] element = new T[size];
            if (head < tail)
            {
                Array.Copy(array, head, element, 0, size);
            } else {
                Array.Copy(array, head, element, 0, array.Length - head);
                // tail is 0 when the elements end exactly at the array end, so there is no second
                // part.
                if (tail > 0)
                {
                    Array.Copy(array, 0, element, array.Length - head, tail);
                }
            }
            return element;
        }

        
        /// <summary>
        /// Returns an IEnumerable&lt;T&gt; with the enumeration enquing at the head of the queue ending one position befor the tail.
        /// </summary>
        /// <returns>Enumeration enquing at the head of the queue ending one position befor the tail.</returns>
        public IEnumerator<T> GetEnumerator()
        {
            return new QueueWithIndexEnumerator<T>(this);
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        private class QueueWithIndexEnumerator<QT> : System.IDisposable, System.Collections.IEnumerator, System.Collections.Generic.IEnumerator<QT>
        {
            private QueueWithIndex<QT> q;
            private int index;
            private int version;
            private QT currentElement;
            private bool currentIsValid;

            internal QueueWithIndexEnumerator(QueueWithIndex<QT> q)
            {
                this.q = q;
                version = this.q.version;
                index = 0;
                currentIsValid = false;
                // index -1 marks an exhausted enumeration, and an empty queue starts exhausted.
                if (this.q.size == 0) index = -1;
            }

            public virtual bool MoveNext()
            {
                if (version != this.q.version)
                {
                    throw new System.InvalidOperationException("QueueWithIndexEnumerator.MoveNext: the collection has been modified: the Enumeration cannot continue.");
                }
                if (index < 0)
                {
                    currentIsValid = false;
                    return false;
                }
                currentElement = this.q.PeekAt(index);
                currentIsValid = true;
                index++;
                // The end is marked right after the last element, so the next MoveNext returns
                // false.
                if (index == this.q.size) index = -1;
                return true;
            }

            public virtual QT Current
            {
                get
                {
                    if (!currentIsValid)
                    {
                        // index 0 without a current element means MoveNext has not been called
                        // yet. An empty queue starts at -1 and reports ended instead.
                        if (index == 0)
                        {
                            throw new System.InvalidOperationException("QueueWithIndexEnumerator.Current: the enumeration has not been started.");
                        } else
                        {
                            throw new System.InvalidOperationException("QueueWithIndexEnumerator.Current: the ennumeration has ended.");
                        }
                    }
                    return currentElement;
                }
            }

            object IEnumerator.Current
            {
                get
                {
                    return Current;
                }
            }



            public virtual void Reset()
            {
                if (version != this.q.version)
                {
                    throw new System.InvalidOperationException("QueueWithIndexEnumerator.Reset: the collection has been modified: the Enumerator is not valid.");
                }
                if (q.size == 0)
                {
                    index = -1;
                } else
                {
                    index = 0;
                }
                currentIsValid = false;
            }

            public void Dispose()
            {
                q = null;
                currentElement = default(QT);
            }

        }

        /// <summary>
        /// <para>Search the queue from head to tail using the specified predicate.</para>
        /// <para>If an entry in the queue is found object.Equals(predicate(element,index),true) predicate is true and FindFirst returns true then.</para>
        /// <para>If none is found FindFirst returns false.</para>
        /// </summary>
        /// <param name="predicate">Search predicate. FindFirst will terminateuze the first time it returns true.</param>
        /// <returns>true if predicate returned true at least once from head to tail else false.</returns>
        internal bool FindFirst(Func<T, int, bool> predicate)
        {
            if (this.size == 0) return false;
            int savedVersion = version;
            // The predicate's second argument is the element's position from the head, 0 for the
            // head, whichever array slot holds it.
            int fromEnd = 0;
            if (head < tail)
            {
                for (int i = head; i < tail; i++)
                {
                    // Catches the predicate modifying the queue through any call that increments
                    // version.
                    if (savedVersion != version) throw new InvalidOperationException("QueueWithIndex.FindFirst: the collection has been modified: the Enumeration cannot continue.");
                    if (predicate(array[i], fromEnd)) return true;
                    fromEnd++;
                }
            } else
            {
                for (int i = head; i < array.Length; i++)
                {
                    if (savedVersion != version) throw new InvalidOperationException("QueueWithIndex.FindFirst: the collection has been modified: the Enumeration cannot continue.");
                    if (predicate(array[i], fromEnd)) return true;
                    fromEnd++;
                }
                for (int i = 0; i < tail; i++)
                {
                    if (savedVersion != version) throw new InvalidOperationException("QueueWithIndex.FindFirst: the collection has been modified: the Enumeration cannot continue.");
                    if (predicate(array[i], fromEnd)) return true;
                    fromEnd++;
                }
            }
            return false;
        }

        /// <summary>
        /// <para>Search the queue from tail to head using the specified predicate.</para>
        /// <para>If an entry in the queue is found object.Equals(predicate(element,index),true) predicate is true and FindLast returns true then.</para>
        /// <para>If none is found FindLast returns false.</para>
        /// </summary>
        /// <param name="predicate">Search predicate. FindLast will terminateuze the first time it returns true.</param>
        /// <returns>true if predicate returned true at least once from tail to head else false.</returns>
        internal bool FindLast(Func<T, int, bool> predicate)
        {
            if (this.size == 0) return false;
            int savedVersion = version;
            // Counts down from size - 1, so every element gets the same position as in FindFirst.
            int fromEnd = this.size - 1;
            if (head < tail)
            {
                for (int i = tail - 1; i >= head; i--)
                {
                    if (savedVersion != version) throw new InvalidOperationException("QueueWithIndex.FindFirst: the collection has been modified: the Enumeration cannot continue.");
                    if (predicate(array[i], fromEnd)) return true;
                    fromEnd--;
                }
            } else
            {
                // In the wrapped case the slots before tail hold the newest elements, so they are
                // searched first, then head up to the array end.
                for (int i = tail - 1; i >= 0; i--)
                {
                    if (savedVersion != version) throw new InvalidOperationException("QueueWithIndex.FindFirst: the collection has been modified: the Enumeration cannot continue.");
                    if (predicate(array[i], fromEnd)) return true;
                    fromEnd--;
                }
                for (int i = array.Length - 1; i >= head; i--)
                {
                    if (savedVersion != version) throw new InvalidOperationException("QueueWithIndex.FindFirst: the collection has been modified: the Enumeration cannot continue.");
                    if (predicate(array[i], fromEnd)) return true;
                    fromEnd--;
                }
            }
            return false;
        }

        /// <summary>
        /// Verifies if the queue contains the element given (compared with the default equality comparer).
        /// </summary>
        /// <param name="element">T that the queue is to contain, or not, as the case may be.</param>
        /// <returns>True if the element is contained in the queue, else false.</returns>
        internal Boolean Contains(T element)
        {
            if (size == 0)
                return false;
            // The default comparer accepts null elements and uses IEquatable<T> when T implements
            // it.
            EqualityComparer<T> c = EqualityComparer<T>.Default;
            if (head < tail)
            {
                for (int i = head; i < tail; i++)
                {
                    if (c.Equals(array[i], element)) return true;
                }
            } else
            {
                for (int i = head; i < array.Length; i++)
                {
                    if (c.Equals(array[i], element)) return true;
                }
                for (int i = 0; i < tail; i++)
                {
                    if (c.Equals(array[i], element)) return true;
                }
            }
            return false;
        }

        internal Boolean ContainsReference(T element)
        {
            if (size == 0) return false;
            if (head < tail)
            {
                for (int i = head; i < tail; i++)
                {
                    // Compares identity only, so Equals overrides are never consulted.
                    if (Object.ReferenceEquals(array[i], element)) return true;
                }
            } else
            {
                for (int i = head; i < array.Length; i++)
                {
                    if (Object.ReferenceEquals(array[i], element)) return true;
                }
                for (int i = 0; i < tail; i++)
                {
                    if (Object.ReferenceEquals(array[i], element)) return true;
                }
            }
            return false;
        }



        /// <summary>
        /// A type of QueueWithIndex limiting it's size to a specified value.
        /// Instead of Enqueue QueueWithIndex offers a FixedEnqueue.
        /// FixedEnqueue enqueues new elements into this queue as long the size is <see cref="FixedSize"/>.
        /// As soon the size would change form <see cref="FixedSize"/> to <see cref="FixedSize"/>+<i>1</i> the <b>first</b> element enqueued
        /// is dequeued an returned by FixedEnqueue.
        /// <note type="important">This means that the FixedSizeQueue doesn't elarge it's capacity to more than fixdSize+1 needed for management of the additional element.
        /// </note>
        /// <note type="important">The <paramref name="fixedSize"/> given with the constructor is STORED ONLY!<br/>
        /// This means it's up to the user to actualy fix this FixedSizeQueue by only using <see cref="FixedEnqueue"/> and
        /// <see cref="SetFixedSize"/> instead of Enqueue.
        /// </note>
        /// <para>And <see cref="SetFixedSize"/> allows to reduce the FixedSizeQueue's FixedSize (as well as: size) giving the elements dequeued from the queue.<br/>
        /// <note type="important">You can't reduc the FixedSizeQueue's capacity more than it's fixedSize+<i>1</i>.</note></para>
        /// </summary>
        internal class FixedSizeQueue : QueueWithIndex<T>
        {
            /// <summary>
            /// Constructs a QueueWithIndex limiting the size to fixedSize.
            /// </summary>
            /// <param name="fixedSize">Upper bound of the queue's size.</param>
            internal FixedSizeQueue(int fixedSize) : base(fixedSize + 1)
            {
                // The base capacity of fixedSize + 1 leaves room for the extra element
                // FixedEnqueue holds briefly, so reaching FixedSize never grows the array.
                FixedSize = fixedSize;
            }

            /// <summary>
            /// Enqueues the item into this queue.
            /// If before the size reaches the capacity bound <see cref="FixedSize"/> nothing more happens.
            /// But If the queue has already reached <see cref="FixedSize"/> +1 the first element enqueued is dequeued and returned to the caller.
            /// </summary>
            /// <param name="item">Item to be enqueued into the queue.</param>
            /// <returns>the dequeued element after <paramref name="item"/> has been enqueued if the size after was exceeding <see cref="FixedSize"/>.
            /// If the size was still <see cref="FixedSize"/> or less default(T) is returned.
            /// </returns>
            internal T FixedEnqueue(T item)
            {
                base.Enqueue(item);
                // The queue holds FixedSize + 1 elements only between these two steps. A returned
                // default(T) cannot be told apart from a dropped element equal to default(T).
                if (base.Count <= FixedSize) return default(T);
                return base.Dequeue();
            }

            /// <summary>
            /// The <i>user defined</i> fixed size of the FixedSizeQueue.<br/>
            /// <note type="important">BEWARE HERE!!!<br/>
            /// Although things working as there would be a fixed queue size, FixedSize is:<br/>
            /// <para>- Not read from the base queue. Correct behaviour is up to the user by using FixedEnqueue instead of Enqueue.</para>
            /// <para>- Given only STORED on constructionn.</para>
            /// <para>- Changeable only through FixedSizeQueue.SetFixedSize.</para>
            /// </note>
            /// </summary>
            internal int FixedSize { get; private set; }

            /// <summary>
            /// <para>Changes the queue's <see cref="FixedSize"/> and reduces the queue's size if needed.</para>
            /// <para>If <paramref name="fixedSize"/> is less than the current <see cref="FixedSize"/> elements are dequeued.</para>
            /// <para>An <see cref="ArgumentOutOfRangeException"/> is thrown if <paramref name="fixedSize"/> is negative or zero.                </para>
            /// </summary>
            /// <param name="fixedSize">New size of the queue. Can't be negative or zero.</param>
            /// <returns>List of elements dequeued. Elements first enqueued first.</returns>
            internal T[] SetFixedSize(int fixedSize)
            {
                if (fixedSize < 1) throw new ArgumentOutOfRangeException("fixedSize", "FixedSizeQueue.SetFixedSize: fixedSize must be > 0 (was: " + fixedSize + ").");
                FixedSize = fixedSize;
                // For example, with 10 elements and fixedSize 4, the 6 oldest are returned and the
                // capacity shrinks to 5.
                if (this.Count > fixedSize)
                {
                    var removed = base.DequeueRange(this.Count - fixedSize);
                    // Capacity shrinks only when elements were removed. Raising FixedSize keeps
                    // the current capacity, and later enqueues grow the array by doubling when
                    // needed.
                    base.setCapacity(fixedSize + 1);
                    return removed;
                }
                return new T[0];
            }

        }


    }
}
