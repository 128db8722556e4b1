/*
 * Reads one add-in description file into an object that the add-in tree queries by path. Load
 * parses the XML and loads the imported assemblies first. It then creates the doozers and
 * condition evaluators through CreateObject, which searches only those assemblies. Finally it
 * walks each Path element recursively with ReadCodons. The codons are kept as path and codon pairs
 * in file order, which GetCodons and HasPath scan one by one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;

namespace GARDERA.ZENRIREX.Framework
{
    /// <summary>
    /// One loaded .addin file: the assemblies it imports, the doozers and condition evaluators it
    /// registers, and the codons it puts at paths of the add-in tree.
    /// </summary>
    public sealed class AddIn
    {
        private readonly List<Assembly> assemblies = new List<Assembly>();
        /// <summary>
        /// A list of pairs rather than a dictionary, so several codons can share one path and keep
        /// the order they have in the file.
        /// </summary>
        private readonly List<KeyValuePair<string, Codon>> codons = new List<KeyValuePair<string, Codon>>();

        private AddIn(string name, string fileName)
        {
            Name = name;
            FileName = fileName;
            Doozers = new Dictionary<string, IDoozer>();
            ConditionEvaluators = new Dictionary<string, IConditionEvaluator>();
        }

        public string Name { get; private set; }

        /// <summary>The full path of the .addin file.</summary>
        public string FileName { get; private set; }

        internal Dictionary<string, IDoozer> Doozers { get; private set; }

        internal Dictionary<string, IConditionEvaluator> ConditionEvaluators { get; private set; }

        /// <summary>
        /// Creates the class of the given full name from the add-in's assemblies; an unknown class
        /// is logged as an error and gives null.
        /// </summary>
        public object CreateObject(string className)
        {
            if (!string.IsNullOrEmpty(className))
            {
                // Assemblies are searched in Import order, and the first one that defines the full
                // name wins; CreateInstance needs a public parameterless constructor.
                foreach (Assembly assembly in assemblies)
                {
                    Type type = assembly.GetType(className);
                    if (type != null)
                    {
                        return Activator.CreateInstance(type);
                    }
                }
            }
            // A null or empty name also ends here, so callers get null and must handle it.
            LoggingService.Error(string.Format("Cannot create class '{0}': not found in the assemblies of add-in {1}", className, FileName));
            return null;
        }

        internal IEnumerable<Codon> GetCodons(string path)
        {
            foreach (KeyValuePair<string, Codon> pair in codons)
            {
                if (pair.Key == path)
                {
                    yield return pair.Value;
                }
            }
        }

        internal bool HasPath(string path)
        {
            return codons.Exists(pair => pair.Key == path);
        }

        /// <summary>
        /// Reads an .addin file; the assemblies of its &lt;Import&gt; elements are looked for beside it.
        /// </summary>
        internal static AddIn Load(string fileName)
        {
            // The full path is kept so the relative Import paths resolve against the file's own
            // folder, whatever the current directory is.
            fileName = Path.GetFullPath(fileName);
            XElement root = XDocument.Load(fileName).Root;
            string name = (string)root.Attribute("name") ?? Path.GetFileNameWithoutExtension(fileName);
            AddIn addIn = new AddIn(name, fileName);

            XElement runtime = root.Element("Runtime");
            if (runtime != null)
            {
                // Every Import is loaded before any Doozer or ConditionEvaluator element is read,
                // whatever their order in the file, because CreateObject looks only in these
                // assemblies.
                foreach (XElement import in runtime.Elements("Import"))
                {
                    addIn.assemblies.Add(LoadAssembly(Path.GetDirectoryName(fileName), (string)import.Attribute("assembly")));
                }
                foreach (XElement element in runtime.Elements("Doozer"))
                {
                    addIn.Doozers[(string)element.Attribute("name")] = (IDoozer)addIn.CreateObject((string)element.Attribute("class"));
                }
                foreach (XElement element in runtime.Elements("ConditionEvaluator"))
                {
                    addIn.ConditionEvaluators[(string)element.Attribute("name")] = (IConditionEvaluator)addIn.CreateObject((string)element.Attribute("class"));
                }
            }

            foreach (XElement path in root.Elements("Path"))
            {
                // Each Path element starts with an empty condition list, so conditions never carry
                // over from one Path to another.
                addIn.ReadCodons(path, (string)path.Attribute("name"), new List<Condition>());
            }
            return addIn;
        }

        private static Assembly LoadAssembly(string folder, string assemblyFile)
        {
            string fullPath = Path.Combine(folder, assemblyFile);
            if (File.Exists(fullPath))
            {
                return Assembly.LoadFrom(fullPath);
            }
            // Not beside the .addin file: the program's own folder and the assemblies already loaded.
            return Assembly.Load(Path.GetFileNameWithoutExtension(assemblyFile));
        }

        private void ReadCodons(XElement parent, string path, List<Condition> conditions)
        {
            foreach (XElement element in parent.Elements())
            {
                // A Condition element becomes no codon. Its children are read at the same path
                // with a copy of the outer conditions plus this one, so siblings outside it are
                // unaffected. A missing action means Exclude; the action text is matched ignoring
                // case, and an unknown one makes Enum.Parse throw.
                if (element.Name.LocalName == "Condition")
                {
                    string action = (string)element.Attribute("action");
                    List<Condition> inner = new List<Condition>(conditions);
                    inner.Add(new Condition((string)element.Attribute("name"),
                        action == null ? ConditionFailedAction.Exclude : (ConditionFailedAction)Enum.Parse(typeof(ConditionFailedAction), action, true)));
                    ReadCodons(element, path, inner);
                    continue;
                }

                CodonProperties properties = new CodonProperties();
                foreach (XAttribute attribute in element.Attributes())
                {
                    properties[attribute.Name.LocalName] = attribute.Value;
                }
                // AsReadOnly wraps the list without copying it. The wrapped list does not change
                // later, because nested Condition elements always add to a new copy.
                Codon codon = new Codon(this, element.Name.LocalName, path, properties, conditions.AsReadOnly());
                codons.Add(new KeyValuePair<string, Codon>(path, codon));
                // Children go to SubPath with fresh conditions. In <Path name="/Menu"><Condition
                // name="X" action="disable"><MenuItem id="File"><MenuItem
                // id="Open"/></MenuItem></Condition></Path>, File sits at "/Menu" under X, while
                // Open sits at "/Menu/File" with no conditions.
                ReadCodons(element, codon.SubPath, new List<Condition>());
            }
        }
    }
}
