/*
 * Identifies a host by its kind plus a freshly generated GUID string, so every instance gets a
 * distinct Id.
 */
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class UriHost
    {
        public Uri.UriHostKind Kind { get; private set; }
        public string Id { get; private set; }

        public UriHost(Uri.UriHostKind kind)
        {
            Kind = kind;
            Id = Guid.NewGuid().ToString();
        }
    }
}
