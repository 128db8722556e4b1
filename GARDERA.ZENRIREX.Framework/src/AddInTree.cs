using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GARDERA.ZENRIREX.Framework
{
    /// <summary>
    /// The loaded add-ins and the codons they put at paths. Items at a path are built in load order:
    /// add-in by add-in, codon by codon as written in the file.
    /// </summary>
    public static class AddInTree
    {
        private static readonly List<AddIn> addIns = new List<AddIn>();

        static AddInTree()
        {
            Doozers = new Dictionary<string, IDoozer>();
            Doozers["Class"] = new ClassDoozer();
        }

        public static ReadOnlyCollection<AddIn> AddIns
        {
            get { return addIns.AsReadOnly(); }
        }

        /// <summary>
        /// Doozers known without an .addin file (the framework's own), by codon element name.
        /// </summary>
        public static IDictionary<string, IDoozer> Doozers { get; private set; }

        /// <summary>
        /// Loads the given .addin files, leaving out the add-ins whose names are in the disabled list.
        /// A file that cannot be read stops the load before any add-in of the call is added.
        /// </summary>
        public static void Load(List<string> addInFiles, List<string> disabledAddIns)
        {
            List<AddIn> loaded = new List<AddIn>();
            foreach (string file in addInFiles)
            {
                AddIn addIn = AddIn.Load(file);
                if (disabledAddIns.Contains(addIn.Name))
                {
                    LoggingService.Info("Add-in disabled: " + addIn.Name);
                    continue;
                }
                loaded.Add(addIn);
            }
            foreach (AddIn addIn in loaded)
            {
                addIns.Add(addIn);
                LoggingService.Info("Add-in loaded: " + addIn.FileName);
            }
        }

        /// <summary>
        /// Takes the add-in out of the tree with its codons, doozers and condition evaluators.
        /// </summary>
        public static void RemoveAddIn(AddIn addIn)
        {
            addIns.Remove(addIn);
            LoggingService.Info("Add-in removed: " + addIn.FileName);
        }

        /// <summary>
        /// Builds the items of the codons at the path. Null items are left out. An unknown path
        /// throws when <paramref name="throwOnNotFound"/> is set, else gives an empty list.
        /// </summary>
        public static List<T> BuildItems<T>(string path, object caller, bool throwOnNotFound)
        {
            List<T> items = new List<T>();
            if (string.IsNullOrEmpty(path) || !addIns.Exists(addIn => addIn.HasPath(path)))
            {
                if (throwOnNotFound)
                {
                    throw new InvalidOperationException("Add-in tree path not found: " + path);
                }
                return items;
            }

            foreach (AddIn addIn in addIns.ToArray())
            {
                foreach (Codon codon in addIn.GetCodons(path))
                {
                    IDoozer doozer = GetDoozer(codon.Name);
                    if (doozer == null)
                    {
                        LoggingService.Error(string.Format("Doozer not found: {0} (path {1}, add-in {2})", codon.Name, path, addIn.FileName));
                        continue;
                    }
                    if (!doozer.HandleConditions
                        && Condition.GetFailedAction(codon.Conditions, caller) == ConditionFailedAction.Exclude)
                    {
                        continue;
                    }
                    object item = doozer.BuildItem(new BuildItemArgs(caller, codon));
                    if (item != null)
                    {
                        items.Add((T)item);
                    }
                }
            }
            return items;
        }

        internal static IDoozer GetDoozer(string name)
        {
            IDoozer doozer;
            if (Doozers.TryGetValue(name, out doozer))
            {
                return doozer;
            }
            foreach (AddIn addIn in addIns)
            {
                if (addIn.Doozers.TryGetValue(name, out doozer))
                {
                    return doozer;
                }
            }
            return null;
        }

        internal static IConditionEvaluator GetConditionEvaluator(string name)
        {
            IConditionEvaluator evaluator;
            foreach (AddIn addIn in addIns)
            {
                if (addIn.ConditionEvaluators.TryGetValue(name, out evaluator))
                {
                    return evaluator;
                }
            }
            return null;
        }
    }
}
