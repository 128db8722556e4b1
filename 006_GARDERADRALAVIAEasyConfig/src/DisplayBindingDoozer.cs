using GARDERA.ZENRIREX.Framework;

namespace GARDERA.DRALAVIA.EasyConfig
{
	/// <summary>
	/// This class implements a doozer, which is capable of building a <see cref="DisplayBindingDescriptor"/>
	/// </summary>
    public class DisplayBindingDoozer : IDoozer
	{
        /// <summary>
        /// Gets whether the doozer handles codon conditions on its own.
        /// If this property return true, the item is only added to the tree if the doozer
        /// accepts the codon; if it return false, the item is inserted in the tree and ConditionFailedAction
        /// is evaluated.
        /// </summary>
        public bool HandleConditions
		{
		    // Returning false means the tree inserts the item and checks its conditions itself.
		    get { return false; }
		}
			
        /// <summary>
        /// Builds the item represented by codon. The method is invoked lazily when the
        /// item is later needed. This method might return null.
        /// </summary>
        public object BuildItem(BuildItemArgs args)
		{
			// The descriptor wraps the codon only; the binding is read from it later.
			return new DisplayBindingDescriptor(args.Codon);
		}
	}
}
