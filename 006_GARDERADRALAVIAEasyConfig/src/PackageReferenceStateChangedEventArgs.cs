/*
 * Pairs a support package id with its new referenced flag. Both values are set once in the
 * constructor, so handlers can read them but cannot change them.
 */
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>表示支持包是否被配置文件引用的状态发生变化的事件参数</summary>
    public class PackageReferenceStateChangedEventArgs : EventArgs
    {
        /// <summary>支持包ID</summary>
        public string PackageId { get; private set; }

        /// <summary>支持包现在是否被引用</summary>
        public bool PackageReferenced { get; private set; }

        public PackageReferenceStateChangedEventArgs(string packageId, bool packageReferenced)
        {
            PackageId = packageId;
            PackageReferenced = packageReferenced;
        }
    }
}
