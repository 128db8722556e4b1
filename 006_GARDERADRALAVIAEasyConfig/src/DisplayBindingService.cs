/*
 * Keeps the display-binding descriptors loaded from the add-in tree path and finds, for a Uri, the
 * first descriptor whose binding can create view content for it. InitializeService must run before
 * any lookup, since the list stays null until then.
 */
using GARDERA.ZENRIREX.Framework;
using GARDERA.ZENRIREX.Framework.Presentation;
using System;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public static class DisplayBindingService
    {
        private static readonly string DISPLAY_BINDING_PATH = "/Workbench/DisplayBindings";

        private static List<DisplayBindingDescriptor> bindings;

        internal static void InitializeService()
        {
            bindings = AddInTree.BuildItems<DisplayBindingDescriptor>(DISPLAY_BINDING_PATH, null, true);
        }

        public static IDisplayBinding GetBindingByUri(Uri uri)
        {
            DisplayBindingDescriptor codon = GetDefaultCodonByUri(uri);
            if (codon != null)
            {
                return codon.Binding;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The first match in add-in tree order wins when several bindings accept the same Uri.
        /// Descriptors without a binding are skipped, and null is returned when none match.
        /// </summary>
        public static DisplayBindingDescriptor GetDefaultCodonByUri(Uri uri)
        {
            DisplayBindingDescriptor codon = null;
            foreach (DisplayBindingDescriptor displayCodon in bindings)
            {
                if (displayCodon.Binding != null && displayCodon.Binding.CanCreateViewContent(uri))
                {
                    return displayCodon;
                }
            }
            return codon;
        }
    }
}
