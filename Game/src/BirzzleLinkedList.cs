/*
 * A growable array-backed queue for one element type. Items are written at lastIndex and removed
 * from the front by advancing firstIndex, or from the back by stepping lastIndex down, so the live
 * items are always data[firstIndex..lastIndex). When an append reaches the end of the buffer, the
 * items are slid back to slot 0, and the buffer is doubled first if at least half of it is in use.
 */
using UnityEngine;

class BirzzleLinkedList<T>
{

    const int BUF_SIZE = 100;

    /// <summary>
    /// Starts at BUF_SIZE slots and only ever grows, by doubling in Resize.
    /// </summary>
    T[] data;
    int firstIndex;
    int lastIndex;


    public BirzzleLinkedList()
    {
        data = new T[BUF_SIZE];
    }

    /// <summary>
    /// The two cursors only move forward from the front and backward from the back, so this never
    /// goes negative.
    /// </summary>
    public int Count
    {
        get
        {
            return lastIndex - firstIndex;
        }
    }
    /// <summary>
    /// On an empty list this gives default(T), not an exception, so null or zero can't tell empty
    /// apart from a stored default.
    /// </summary>
    public T First
    {
        get
        {
            if (firstIndex == lastIndex)
            {
                return default(T);
            }
            return data[firstIndex];
        }
    }
    public T Last
    {
        get
        {
            if (firstIndex == lastIndex)
            {
                return default(T);
            }
            return data[lastIndex - 1];
        }
    }
    /// <summary>
    /// Out-of-range indices give default(T) instead of throwing.
    /// </summary>
    public T this[int index]
    {
        get
        {
            if (index >= 0 && index < Count)
            {
                return data[firstIndex + index];
            }
            return default(T);
        }
    }

    /// <summary>
    /// lastIndex is never left equal to data.Length after an append, so the write at
    /// data[lastIndex] always lands inside the buffer.
    /// </summary>
    public void AddLast(T t)
    {
        data[lastIndex] = t;
        lastIndex++;
        if (lastIndex == data.Length)
        {
            // For example, with 100 slots and firstIndex 60, Count is 40, which is below 50, so
            // the items only move down to 0..40. With firstIndex 30, Count is 70, so the buffer
            // becomes 200 slots and lastIndex ends at 70.
            if (Count < data.Length / 2)
            {
                ResetPointer();
            }
            else
            {
                Resize();
                ResetPointer();
            }
        }
    }

    public void RemoveFirst()
    {
        if (lastIndex != firstIndex)
        {
            // Freed slots are cleared so the array stops holding references to removed items.
            data[firstIndex] = default(T);
            firstIndex++;
        }
    }

    public void RemoveLast()
    {
        if (lastIndex != firstIndex)
        {
            data[lastIndex - 1] = default(T);
            lastIndex--;
        }
    }

    void ResetPointer()
    {
        int count = Count;
        // Copying forward is fine even when the ranges overlap, because the source index
        // firstIndex+i is never below the target i.
        for (int i = 0; i < count; i++)
        {
            data[i] = data[firstIndex + i];
        }
        // Clears the leftover tail so that no stale references stay past the new lastIndex.
        for (int i = count; i < data.Length; i++)
        {
            data[i] = default(T);
        }
        firstIndex = 0;
        lastIndex = count;
    }

    void Resize()
    {
        // Copies every slot, including the cleared ones before firstIndex; the ResetPointer call
        // that follows then compacts them.
        T[] newData = new T[data.Length * 2];
        for (int i = 0; i < data.Length; i++)
        {
            newData[i] = data[i];
        }
        data = newData;
    }

    /// <summary>
    /// Each item is removed through RemoveLast so that its slot is defaulted; the cursors end up
    /// equal but are not reset to zero.
    /// </summary>
    public void Clear()
    {
        while (Count > 0)
        {
            RemoveLast();
        }
    }

}
