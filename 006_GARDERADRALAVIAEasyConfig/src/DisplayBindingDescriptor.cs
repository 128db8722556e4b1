/*
 * Describes one display binding from a codon's id and properties. The binding object itself is
 * created from the codon's "class" property only on first read of Binding.
 */
using GARDERA.ZENRIREX.Framework;
using GARDERA.ZENRIREX.Framework.Presentation;
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class DisplayBindingDescriptor
    {
        public string Id
        {
            get; set;
        }
        public string Title
        {
            get; set;
        }

        /// <summary>
        /// Cache for the created binding. It stays null until Binding is first read, and again
        /// whenever creation yields null, so creation is retried on the next read.
        /// </summary>
        object binding = null;
        public IDisplayBinding Binding
        {
            get
            {
                if (codon != null && binding == null)
                {
                    binding = codon.AddIn.CreateObject(codon.Properties["class"]);
                }
                // The cached object is returned through an "as" cast, so an object that doesn't
                // implement IDisplayBinding reads as null.
                return binding as IDisplayBinding;
            }
        }
        bool isSecondary = false;

        Codon codon;

        public DisplayBindingDescriptor(Codon codon)
        {
            if (codon == null)
            {
                throw new ArgumentNullException("codon");
            }
            this.codon = codon;
            Id = codon.Id;
            string title = codon.Properties["title"];
            // A missing or empty "title" property falls back to the codon id, so Title is never
            // left empty when the id is set.
            if (string.IsNullOrEmpty(title))
            {
                Title = codon.Id;
            }
            else
            {
                Title = title;
            }
        }
    }
}
