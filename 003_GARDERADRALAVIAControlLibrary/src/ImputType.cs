/*
 * Enumerates the kinds of input a text entry can be restricted to.
 */
namespace GARDERA.DRALAVIA.ControlLibrary
{
    public enum ImputType
    {
        All,

        Interger,

        Demical,

        NumberAndLetters,

        CharacterWithoutSignal,

        IP
    }
}
