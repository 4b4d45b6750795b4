/*
 * Finds the first position at or after start where sublist appears as a contiguous run in list,
 * comparing elements with Equals. Contains runs the same scan and returns only whether a match
 * exists.
 */
using System;
using System.Collections.Generic;

public static class ListSearch<T>
{
    public static int IndexOf(List<T> list, List<T> sublist)
    {
        return ListSearch<T>.IndexOf(0, list, sublist);
    }

    public static int IndexOf(int start, List<T> list, List<T> sublist)
    {
        // The bound stops where sublist would overrun list, so a longer sublist fails at once.
        // Example: in [1,2,3,2,3], [2,3] is found at 1, or at 3 with start 2. An empty sublist
        // matches at start.
        for (int i = start; i <= list.Count - sublist.Count; i++)
        {
            int matched = 0;
            while (matched < sublist.Count)
            {
                if (!list[i + matched].Equals(sublist[matched]))
                {
                    break;
                }
                matched++;
            }
            if (matched == sublist.Count)
            {
                return i;
            }
        }
        return -1;
    }

    public static bool Contains(List<T> list, List<T> sublist)
    {
        return ListSearch<T>.Contains(0, list, sublist);
    }

    public static bool Contains(int start, List<T> list, List<T> sublist)
    {
        for (int i = start; i <= list.Count - sublist.Count; i++)
        {
            int matched = 0;
            while (matched < sublist.Count)
            {
                if (!list[i + matched].Equals(sublist[matched]))
                {
                    break;
                }
                matched++;
            }
            if (matched == sublist.Count)
            {
                return true;
            }
        }
        return false;
    }
}
