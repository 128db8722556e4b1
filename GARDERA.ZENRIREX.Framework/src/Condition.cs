using System.Collections.Generic;

namespace GARDERA.ZENRIREX.Framework
{
    /// <summary>
    /// Decides whether a condition named in an .addin file holds.
    /// </summary>
    public interface IConditionEvaluator
    {
        bool IsValid(object owner, Condition condition);
    }

    /// <summary>
    /// What happens to an item whose condition does not hold.
    /// </summary>
    public enum ConditionFailedAction
    {
        Nothing,
        Disable,
        Exclude
    }

    /// <summary>
    /// A &lt;Condition name="..." action="Exclude|Disable"&gt; element of an .addin file; it applies to the
    /// codons it encloses. The name selects the condition evaluator.
    /// </summary>
    public sealed class Condition
    {
        public Condition(string name, ConditionFailedAction action)
        {
            Name = name;
            Action = action;
        }

        public string Name { get; private set; }

        public ConditionFailedAction Action { get; private set; }

        /// <summary>
        /// Asks the evaluator registered under <see cref="Name"/>; a condition whose evaluator is
        /// unknown does not hold.
        /// </summary>
        public bool IsValid(object owner)
        {
            IConditionEvaluator evaluator = AddInTree.GetConditionEvaluator(Name);
            if (evaluator == null)
            {
                LoggingService.Warn("Condition evaluator not found: " + Name);
                return false;
            }
            return evaluator.IsValid(owner, this);
        }

        /// <summary>
        /// The strongest action among the conditions that do not hold (Exclude over Disable).
        /// </summary>
        public static ConditionFailedAction GetFailedAction(IEnumerable<Condition> conditions, object owner)
        {
            ConditionFailedAction result = ConditionFailedAction.Nothing;
            foreach (Condition condition in conditions)
            {
                if (condition.Action > result && !condition.IsValid(owner))
                {
                    result = condition.Action;
                }
            }
            return result;
        }
    }
}
