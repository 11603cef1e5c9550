namespace Obretor.Net.Tools.SDK.Core.ExtensionMethods
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Raccolta di procedure utili per la gestione delle strutture Array
    /// </summary>
    public static class ArrayExtensions
    {

        /// <summary>
         /// Restituisce un nuovo array privo degli elementi null o composti solo da spazi
         /// </summary>
         /// <param name="v">Array di origine</param>
        /// <returns>Array in cui tutti gli elementi null o vuoti sono stati rimossi</returns>
         public static string[] RemoveNullOrWhitespaces(this string[] v)
        {
            // A null input is returned as null rather than as an empty array, so callers still
            // need their own null check.
            if (v == null) return v;

            var l = new List<string>();
            // GetUpperBound(0) is Length - 1, so an empty array gives -1, the loop never runs, and
            // an empty array comes back.
            for (int i = 0; i <= v.GetUpperBound(0); i++)
            {
                if (!v[i].IsNullOrWhitespaces())
                {
                    l.Add(v[i]);
                }
            }
            return l.ToArray();
        }

        /// <summary>
        /// Restituisce una sottoarray
        /// </summary>
        /// <param name="v">Array di origine</param>
        /// <param name="length">Quantità di elementi</param>
        /// <returns>Il Sottoarray creato</returns>
        public static T[] SubArray<T>(this T[] v, int length)
        {
            // Always takes the slice from index 0, so it is subject to the same bound checks as
            // the three-argument overload.
            return SubArray(v, 0, length);
        }

        /// <summary>
        /// Restituisce una sottoarray
        /// </summary>
        /// <param name="v">Array di origine</param>
        /// <param name="startIndex">Indice iniziale dell'array</param>
        /// <param name="length">Quantità di elementi</param>
        /// <returns>Il Sottoarray creato</returns>
        public static T[] SubArray<T>(this T[] v, int startIndex, int length)
        {
            if (v == null) throw new ArgumentException("L'array di input non può essere vuoto");
            // On an empty array the upper bound is -1, so any start index of zero or more throws,
            // even when length is zero.
            if (startIndex > v.GetUpperBound(0)) throw new ArgumentException("L'indice iniziale non può eccedere la lunghezza dell'array");
            // Example: with Length 5, start 2 and length 3 pass (2 + 3 = 5), while length 4
            // throws.
            if (startIndex + length > v.Length) throw new ArgumentException("La lunghezza dell'estrazione non può eccedere la lunghezza dell'array");

            var l = new List<T>();
            // The bound is inclusive at startIndex + length - 1, so a length of zero adds nothing
            // and returns an empty array.
            for (int i = startIndex; i <= startIndex + length - 1; i++)
            {
                l.Add(v[i]);
            }

            return l.ToArray();
        }

    }
}
