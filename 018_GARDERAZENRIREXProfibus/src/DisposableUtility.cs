using System;

namespace GARDERA.ZENRIREX.Profibus
{
    /// <summary>
    /// Utility for managing disposables.
    /// </summary>
    internal static class DisposableUtility
    {
        /// <summary>
        /// Dispose the specified item and set it to null.
        /// </summary>
        /// <typeparam name="T">type of the item</typeparam>
        /// <param name="item">item to dispose</param>
        public static void Dispose<T>(ref T item)
            where T : class ,IDisposable
        {
            // A null item is left as it is, so calling this twice on the same reference is
            // harmless.
            if (item == null)
            {
                return;
            }

            item.Dispose();
            // Clearing the caller's reference after Dispose keeps later code from using the
            // disposed object.
            item = default(T);
        }
    }
}
