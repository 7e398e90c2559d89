/*
 * Generic helpers for dictionaries, arrays, lists and ordered comparisons. The array helpers
 * return null, or -1 for a search, when input is null or an exception is raised; exceptions are
 * passed to DebugTools.HandleException. InRange relies on EnsureOrder, which relies on Swap.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace WelmeTia.Utilities
{
    [ExcludeFromCodeCoverage]
    public static class GenericTools
    {
        /// <summary>
        /// Builds a new dictionary by adding each pair of the source. A null source returns null.
        /// </summary>
        public static Dictionary<T1, T2> DictionaryCopy<T1, T2>(Dictionary<T1, T2> source)
        {
            if (source is null)
            {
                return null;
            }
            else
            {
                Dictionary<T1, T2> returnDictionary = [];
                foreach (KeyValuePair<T1, T2> tmpKeyValue in source)
                {
                    returnDictionary.Add(tmpKeyValue.Key, tmpKeyValue.Value);
                }
                return returnDictionary;
            }
        }


        /// <summary>
        /// Returns the first index at or after startIndex whose element equals pattern. Null
        /// elements are skipped, so searching for null gives -1. A negative startIndex throws
        /// inside the try, which is handled and also gives -1.
        /// </summary>
        public static int FindArrayIndex<T>(T[] array, T pattern, int startIndex = 0)
        {
            if (array != null)
            {
                try
                {
                    for (int i = startIndex; i < array.Length; i++)
                    {
                        if (array[i] != null && array[i].Equals(pattern))
                        {
                            return i;
                        }
                    }
                }
                catch (Exception exc)
                {
                    DebugTools.HandleException(exc);
                }
            }
            return -1;
        }

        /// <summary>
        /// Puts prefix in front. For example, prefix 9 and [1, 2] give [9, 1, 2].
        /// </summary>
        public static T[] AddPrefixToArray<T>(T prefix, T[] byteArray)
        {
            if (byteArray != null)
            {
                try
                {
                    T[] newData = new T[byteArray.Length + 1];
                    newData[0] = prefix;
                    Array.Copy(byteArray, 0, newData, 1, byteArray.Length);
                    return newData;
                }
                catch (Exception exc)
                {
                    DebugTools.HandleException(exc);
                }
            }
            return null;
        }

        public static T[] AddPrefixToArray<T>(T[] prefix, T[] byteArray)
        {
            return MergeTwoArrays(prefix, byteArray);
        }

        /// <summary>
        /// Puts suffix last. For example, suffix 9 and [1, 2] give [1, 2, 9].
        /// </summary>
        public static T[] AddSuffixToArray<T>(T suffix, T[] byteArray)
        {
            if (byteArray != null)
            {
                try
                {
                    T[] newData = new T[byteArray.Length + 1];
                    newData[newData.Length - 1] = suffix;
                    Array.Copy(byteArray, 0, newData, 0, byteArray.Length);
                    return newData;
                }
                catch (Exception exc)
                {
                    DebugTools.HandleException(exc);
                }
            }
            return null;
        }

        public static T[] AddSuffixToArray<T>(T[] suffix, T[] byteArray)
        {
            // The arguments are swapped so that byteArray comes first and suffix is appended after
            // it.
            return MergeTwoArrays<T>(byteArray, suffix);
        }

        /// <summary>
        /// Returns array1 followed by array2. If either array is null, the result is null rather
        /// than the other array.
        /// </summary>
        public static T[] MergeTwoArrays<T>(T[] array1, T[] array2)
        {
            if (array1 != null && array2 != null)
            {
                try
                {
                    T[] returnArray = new T[array1.Length + array2.Length];
                    Array.Copy(array1, 0, returnArray, 0, array1.Length);
                    Array.Copy(array2, 0, returnArray, array1.Length, array2.Length);
                    return returnArray;
                }
                catch (Exception exc)
                {
                    DebugTools.HandleException(exc);
                }
            }
            return null;
        }

        public static T[] SingleItemToArray<T>(T item)
        {
            return [item];
        }


        /// <summary>
        /// Two arrays count as equal only when neither is null, their lengths match, and every item
        /// in Array1 is non-null and Equals its partner. A null item gives false even when both
        /// arrays hold null there. Two empty arrays give true.
        /// </summary>
        public static bool CompareArrays<T>(T[] Array1, T[] Array2)
        {
            bool success = false;
            if (Array1 != null && Array2 != null && Array1.Length == Array2.Length)
            {
                success = true;
                for (int i = 0; i < Array1.Length; i++)
                {
                    T item1 = Array1[i];
                    T item2 = Array2[i];

                    if (item1 == null || !item1.Equals(item2))
                    {
                        return false;
                    }
                }
            }
            return success;
        }


        /// <summary>
        /// Lazily yields the items at indexes start to endBoundary - 1, skipping any index that
        /// falls outside the list. For example, start -1 and endBoundary 2 on [a, b, c] yield a and
        /// b.
        /// </summary>
        public static IEnumerable<T> SubList<T>(List<T> list, int start, int endBoundary)
        {
            for (int i = start; i < endBoundary; i++)
            {
                if ((i >= 0) && (i < list.Count))
                {
                    yield return list[i];
                }
            }
        }

        public static void Swap<T>(ref T v0, ref T v1)
        {
            T Tmp0 = v0;
            T Tmp1 = v1;
            v1 = Tmp0;
            v0 = Tmp1;
        }

        public static void EnsureOrder<T>(ref T V0, ref T V1)
        {
            // Uses the type's default comparer, so V0 ends up no greater than V1.
            if (Comparer<T>.Default.Compare(V0, V1) > 0) Swap(ref V0, ref V1);
        }

        public static bool InRange<T>(T AVal, T AMin, T AMax)
        {
            // The bounds are local copies, so reversed bounds are accepted. For example,
            // InRange(5, 10, 1) is true, and both ends are inclusive.
            EnsureOrder(ref AMin, ref AMax);
            if (Comparer<T>.Default.Compare(AVal, AMax) > 0) return false;
            if (Comparer<T>.Default.Compare(AVal, AMin) < 0) return false;
            return true;
        }
    }
}
