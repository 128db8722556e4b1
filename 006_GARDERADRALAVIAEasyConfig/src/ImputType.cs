/*
 * Lists the kinds of text input an entry field may accept.
 */
using System.Text;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public enum ImputType
    {
        All,
        Interger,
        Demical,
        NumberAndLetters,
        CharacterWithoutSignal,
        IP,
        IpOrDomainName,
        NumberLetterUnderline,
        Ascii
    }
}
