using System.Collections;

namespace GARDERA.ZENRIREX.Framework
{
    /// <summary>
    /// A &lt;MenuItem type="Builder" class="..."/&gt; codon: the items it builds are put into the menu in its place.
    /// </summary>
    public interface IMenuItemBuilder
    {
        ICollection BuildItems(Codon codon, object owner);
    }
}
