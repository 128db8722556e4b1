/*
 * Serializable entry for a recently opened project, identified by its Path alone.
 */
using System;

namespace IxvaRix.Base.Entity
{
    [Serializable]
    public class RecentProject
    {
        public RecentProject() : this(string.Empty, string.Empty)
        {
        }

        public RecentProject(string name, string path)
        {
            Name = name;
            Path = path;
        }

        public string Name { get; set; }

        public string Path { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            var other = obj as RecentProject;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }

        public bool Equals(RecentProject other)
        {
            if (other == null)
            {
                return false;
            }
            // Name is ignored, so entries with the same path but different names are equal. The
            // comparison is ordinal and case-sensitive, and two null paths are equal.
            return string.Equals(Path, other.Path);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null Path hashes to 0, which matches Equals treating null paths as equal.
                return Path != null ? Path.GetHashCode() : 0;
            }
        }
    }
}
