using System.Collections.Generic;

namespace GARDERA.ZENRIREX.Framework
{
    /// <summary>
    /// One element placed at a path of the add-in tree. Its element name selects the doozer, its
    /// attributes are its properties, and the conditions around it decide whether it is shown.
    /// </summary>
    public sealed class Codon
    {
        internal Codon(AddIn addIn, string name, string path, CodonProperties properties, IList<Condition> conditions)
        {
            AddIn = addIn;
            Name = name;
            Properties = properties;
            Conditions = conditions;
            SubPath = path + "/" + Id;
        }

        public AddIn AddIn { get; private set; }

        /// <summary>The element name, which is the doozer name.</summary>
        public string Name { get; private set; }

        public string Id
        {
            get { return Properties["id"]; }
        }

        public CodonProperties Properties { get; private set; }

        public IList<Condition> Conditions { get; private set; }

        /// <summary>The path holding the codons nested in this one.</summary>
        public string SubPath { get; private set; }
    }

    /// <summary>
    /// The attributes of a codon; a missing attribute reads as an empty string.
    /// </summary>
    public sealed class CodonProperties
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public string this[string key]
        {
            get
            {
                string value;
                return values.TryGetValue(key, out value) ? value : string.Empty;
            }
            internal set { values[key] = value; }
        }
    }
}
