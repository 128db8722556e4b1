/*
 * Gathers the nine localized XML error messages into one array, built when the class is first
 * used.
 */
using ExtensionService.Properties;

namespace ExtensionService.ExtensionsException
{
    public static class StrRes
    {
        public static string[] XMLErrMsg = {Resources.XMLExt_ex1, Resources.XMLExt_ex2, Resources.XMLExt_ex3,
            Resources.XMLExt_ex4,Resources.XMLExt_ex5,Resources.XMLExt_ex6,Resources.XMLExt_ex7,Resources.XMLExt_ex8,
            Resources.XMLExt_ex9};
    }
}
