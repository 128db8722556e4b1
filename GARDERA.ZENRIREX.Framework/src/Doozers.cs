using System.Collections.Generic;

namespace GARDERA.ZENRIREX.Framework
{
    /// <summary>
    /// Builds the item of a codon. A codon's element name in the .addin file names its doozer.
    /// </summary>
    public interface IDoozer
    {
        /// <summary>
        /// True when the doozer applies the codon's conditions itself; otherwise the tree leaves out
        /// a codon whose Exclude condition does not hold.
        /// </summary>
        bool HandleConditions { get; }

        object BuildItem(BuildItemArgs args);
    }

    public sealed class BuildItemArgs
    {
        public BuildItemArgs(object caller, Codon codon)
        {
            Caller = caller;
            Codon = codon;
        }

        /// <summary>The owner passed to <see cref="AddInTree.BuildItems{T}"/>.</summary>
        public object Caller { get; private set; }

        public Codon Codon { get; private set; }

        /// <summary>
        /// Builds the codons nested in this codon (kept at the path "&lt;path&gt;/&lt;id&gt;").
        /// </summary>
        public List<T> BuildSubItems<T>()
        {
            return AddInTree.BuildItems<T>(Codon.SubPath, Caller, false);
        }
    }

    /// <summary>
    /// &lt;Class id="..." class="..."/&gt;: creates the named class from the add-in's assemblies.
    /// </summary>
    internal sealed class ClassDoozer : IDoozer
    {
        public bool HandleConditions
        {
            get { return false; }
        }

        public object BuildItem(BuildItemArgs args)
        {
            return args.Codon.AddIn.CreateObject(args.Codon.Properties["class"]);
        }
    }
}
