/*
 * Defines an exception for the Ionic.Zlib namespace, with a parameterless form and a form that
 * passes a message to System.Exception.
 */
using System;

namespace Ionic.Zlib
{
    [System.Runtime.InteropServices.GuidAttribute("ebc25cf6-9120-4283-b972-0e5520d0000E")]
    public class ZlibException : System.Exception
    {
        public ZlibException()
        {
        }

        public ZlibException(String s)
            : base(s)
        {
        }
    }
}
