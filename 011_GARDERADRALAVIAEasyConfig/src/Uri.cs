using System;
using System.IO;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class Uri
    {
        /// <summary>
        /// This is backslash on Windows and slash elsewhere, so the same string splits differently
        /// per platform.
        /// </summary>
        private static readonly char SegmentSeparator = Path.DirectorySeparatorChar;
        private const string HostKindSeparator = "://";
        private const string HostSeparator = "::";

        public enum UriHostKind
        {
            None,
            SupportPackage,
            ConfigFile,
            OnlineDevice,
            Project
        }

        private readonly string _uriPath;

        /// <summary>
        /// Gets kind of host of this URI.
        /// </summary>
        public UriHostKind HostKind
        {
            get
            {
                // The text before the first "://" must parse as a UriHostKind name. TryParse is
                // called without ignoreCase, so the match is case-sensitive. Otherwise, or when no
                // "://" exists, the result is None.
                if (_uriPath.Contains(HostKindSeparator))
                {
                    var index = _uriPath.IndexOf(HostKindSeparator, StringComparison.Ordinal);
                    UriHostKind kind;
                    if (Enum.TryParse(_uriPath.Substring(0, index), out kind))
                    {
                        return kind;
                    }
                }
                return UriHostKind.None;
            }
        }

        /// <summary>
        /// Gets host of this URI.
        /// </summary>
        public UriHost Host { get; private set; }

        /// <summary>
        /// Gets segments of the URI.
        /// </summary>
        public string[] Segments
        {
            get
            {
                if (_uriPath.Contains(HostKindSeparator))
                {
                    var hostIndex = _uriPath.IndexOf(HostSeparator, StringComparison.Ordinal);
                    if (hostIndex == -1)
                    {
                        var kindIndex = _uriPath.IndexOf(HostKindSeparator, StringComparison.Ordinal);
                        return new[] {_uriPath.Substring(kindIndex + HostKindSeparator.Length)};
                    }
                    var strArr = new[]
                        {
                            _uriPath.Substring(0, hostIndex),
                            _uriPath.Substring(hostIndex + HostSeparator.Length)
                        };
                    var segments = strArr[1].Split(SegmentSeparator);
                    var newSegments = new string[segments.Length + 1];
                    var kindIdx = strArr[0].IndexOf(HostKindSeparator, StringComparison.Ordinal);
                    newSegments[0] = strArr[0].Substring(kindIdx + HostKindSeparator.Length);
                    segments.CopyTo(newSegments, 1);
                    return newSegments;
                }
                return _uriPath.Split(SegmentSeparator);
            }
        }

        public Uri(string uriString)
        {
            // Null is rejected, but an empty string is accepted and serves as the empty Uri for
            // the relative-path methods.
            if (uriString == null)
            {
                throw new ArgumentNullException("uriString");
            }
            _uriPath = uriString;
        }

        public Uri(UriHost host)
        {
            // A null host gives an empty path and leaves Host null.
            if (host == null)
            {
                _uriPath = string.Empty;
                return;
            }
            _uriPath = string.Format("{0}{1}{2}", host.Kind, HostKindSeparator, host.Id);
            Host = host;
        }

        public static bool operator ==(Uri uri1, Uri uri2)
        {
            // Static Equals handles nulls without re-entering this operator. Two nulls are equal,
            // and one null is unequal.
            if (Equals(uri1, null) || Equals(uri2, null))
            {
                return Equals(uri1, uri2);
            }
            return uri1._uriPath == uri2._uriPath;
        }

        public static bool operator !=(Uri uri1, Uri uri2)
        {
            if (Equals(uri1, null) || Equals(uri2, null))
            {
                return !Equals(uri1, uri2);
            }
            return uri1._uriPath != uri2._uriPath;
        }

        public override bool Equals(object obj)
        {
            var uri = obj as Uri;
            return uri != null && uri._uriPath == _uriPath;
        }

        public override int GetHashCode()
        {
            // Hashes the same string Equals compares, keeping the two consistent for dictionary
            // use.
            return _uriPath.GetHashCode();
        }

        public override string ToString()
        {
            return _uriPath;
        }

        public bool IsBaseOf(Uri uri)
        {
            return uri._uriPath == _uriPath ||
                   uri._uriPath.StartsWith(_uriPath + HostSeparator) ||
                   uri._uriPath.StartsWith(_uriPath + SegmentSeparator);
        }

        public Uri MakeRelativeUri(Uri uri)
        {
            if (!IsBaseOf(uri))
            {
                throw new ArgumentException("Not a base of the URI.");
            }
            // Identical paths give the empty Uri.
            if (uri == this)
            {
                return new Uri(string.Empty);
            }
            var trimedPath = uri._uriPath.Substring(_uriPath.Length).TrimStart(SegmentSeparator);
            var relativeString = trimedPath.TrimStart(HostSeparator.ToCharArray());
            return new Uri(relativeString);
        }

        public Uri CreateUriBasedSelf(string relativePath)
        {
            return CreateUriBasedSelf(new Uri(relativePath));
        }

        public Uri CreateUriBasedSelf(Uri relativeUri)
        {
            Uri comboUri;
            // An empty relative part copies this path, and an empty base returns the relative path
            // unchanged.
            if (relativeUri._uriPath == string.Empty)
            {
                comboUri = new Uri(_uriPath);
            }
            else if (_uriPath == string.Empty)
            {
                comboUri = new Uri(relativeUri._uriPath);
            }
            else
            {
                var separator = HostKind != UriHostKind.None && !_uriPath.Contains(HostSeparator)
                                    ? HostSeparator
                                    : SegmentSeparator.ToString();
                comboUri = new Uri(string.Format("{0}{1}{2}", _uriPath, separator, relativeUri._uriPath));
            }
            // The result takes this Uri's Host, never one from the relative Uri.
            comboUri.Host = Host;
            return comboUri;
        }

        public Uri ReplaceHost(UriHost host)
        {
            Uri relativeUri;
            if (HostKind == UriHostKind.None)
            {
                relativeUri = this;
            }
            else
            {
                relativeUri = new Uri(Host).MakeRelativeUri(this);
            }
            return new Uri(host).CreateUriBasedSelf(relativeUri);
        }
    }
}
