using UnityEngine;

public static class ArrayExtensions
{
    /// <summary>
    /// A new array with the elements in a random order (Fisher-Yates with UnityEngine.Random, so a
    /// seed repeats it); the given array is left as it is.
    /// </summary>
    public static T[] shuffleArray<T>(this T[] array)
    {
        T[] shuffled = (T[])array.Clone();
        for (int i = shuffled.Length - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T temp = shuffled[i];
            shuffled[i] = shuffled[j];
            shuffled[j] = temp;
        }
        return shuffled;
    }
}
