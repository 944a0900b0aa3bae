/*
 * Keeps items in the order of their last Enqueue, with no duplicates; Dequeue removes the oldest
 * item, and enumeration runs from oldest to newest.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CacheQueue<T> : IEnumerable<T>
{
    private LinkedList<T> list = new LinkedList<T>();

    public CacheQueue()
    {

    }

    public void Enqueue(T t)
    {
        // Enqueuing an item that is already present moves it to the back, so A, B, then A again
        // leaves B, A.
        if(list.Contains(t))
        {
            list.Remove(t);
        }
        list.AddLast(t);
    }

    public T Dequeue()
    {
        // On an empty queue First is null, so this throws instead of returning a default.
        T t = list.First.Value;
        list.RemoveFirst();
        return t;
    }

    public bool Remove(T t)
    {
        return list.Remove(t);
    }

    public IEnumerator<T> GetEnumerator()
    {
        return list.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return list.GetEnumerator();
    }

    public int Count
    {
        get
        {
            return list.Count;
        }
    }
}
