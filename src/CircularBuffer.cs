using System.Collections.Generic;

/// <summary>
/// Holds a fixed number of items; once full, each new item replaces the oldest.
/// </summary>
public class CircularBuffer<T>
{
    private T[] items;
    private int start;
    private int size;

    public CircularBuffer(int capacity)
    {
        items = new T[capacity];
    }

    /// <summary>
    /// The capacity, not the number of items added.
    /// </summary>
    public int Count { get { return items.Length; } }

    public void Add(T item)
    {
        if (size < items.Length)
        {
            items[(start + size) % items.Length] = item;
            size++;
        }
        else
        {
            items[start] = item;
            start = (start + 1) % items.Length;
        }
    }

    // Oldest first
    public List<T> ToList()
    {
        List<T> list = new List<T>();
        for (int i = 0; i < size; i++) { list.Add(items[(start + i) % items.Length]); }
        return list;
    }
}
