/*
 * Holds the data the vector realtime view draws from: ExtendChannelInfo adds its source config Uri
 * to a ChannelInfo, and VectorInfo collects such channels into the list the vector graph is
 * refreshed with.
 */
using System;
using System.Collections.Generic;
using GARDERA.DRALAVIA.EasyConfig;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.Realtime
{
    internal class ExtendChannelInfo : ChannelInfo
    {
        public Uri ChannelUri { get; private set; }
        public ExtendChannelInfo(Uri chanUri, string name, double value, double rated, string valuestr, string unit, double angle, string anglestr, string angleunit, bool valid)
            : base(name, value, rated, valuestr, unit, angle, anglestr, angleunit, valid)
        {
            ChannelUri = chanUri;
        }
        /// <summary>
        /// Sets only the Uri; the view model fills name, values and angle afterwards through the
        /// properties.
        /// </summary>
        public ExtendChannelInfo(Uri chanUri)
        {
            ChannelUri = chanUri;
        }
    }

    internal class VectorInfo
    {
        public List<ChannelInfo> ChannelList { get; set; }
        public VectorInfo()
        {
            ChannelList = new List<ChannelInfo>();
        }
    }
}
