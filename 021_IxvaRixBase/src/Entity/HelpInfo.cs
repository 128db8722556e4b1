/*
 * Serializable pair of a help item's name and path; both start as null.
 */
using System;

namespace IxvaRix.Base.Entity
{
    [Serializable]
    public class HelpInfo
    {
        public string Path { get; set; }
        public string Name { get; set; }
    }
}
