using System.Collections.Generic;
using GARDERA.ZENRIREX.Framework;

namespace Framework.Tests
{
    // Classes the test .addin files register.
    public class SampleItem
    {
    }

    public class NeverEvaluator : IConditionEvaluator
    {
        public static readonly List<object> Owners = new List<object>();

        public bool IsValid(object owner, Condition condition)
        {
            Owners.Add(owner);
            return false;
        }
    }

    // Built like the program's display-binding doozer: it hands the codon on and lets the tree apply conditions.
    public class DescriptorDoozer : IDoozer
    {
        public bool HandleConditions
        {
            get { return false; }
        }

        public object BuildItem(BuildItemArgs args)
        {
            return args.Codon;
        }
    }

    // A doozer that handles conditions itself and builds its nested codons, as submenus do.
    public class GroupDoozer : IDoozer
    {
        public bool HandleConditions
        {
            get { return true; }
        }

        public object BuildItem(BuildItemArgs args)
        {
            return args.BuildSubItems<object>();
        }
    }
}
