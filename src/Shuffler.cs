using System.Collections.Generic;
using UnityEngine;

public static class Shuffler
{
    /// <summary>
    /// Fisher-Yates shuffle in place, drawing from UnityEngine.Random.
    /// </summary>
    public static void Shuffle<T>(List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T item = list[i];
            list[i] = list[j];
            list[j] = item;
        }
    }
}
