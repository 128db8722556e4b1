using System;

namespace GARDERA.ZENRIREX.Modbus
{
    /// <summary>
    /// Utility for managing disposables.
    /// </summary>
    internal static class DisposableUtility
    {
        /// <summary>
        /// Dispose the specified item and set it to null.
        /// </summary>
        public static void Dispose<T>(ref T item)
            where T : class, IDisposable
        {
            if (item == null)
            {
                return;
            }

            item.Dispose();
            item = default(T);
        }
    }
}
