/*
 * A function map holds its type, fixed at construction, and a list of function nodes that starts
 * empty.
 */
using System;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.SupportPackage.Src.XmlParser
{
    public class XMLFunctionMap
    {
        public readonly XMLFunctionMapType Type;
        public List<XMLFunctionBase> FunNode = new List<XMLFunctionBase>();

        public XMLFunctionMap(XMLFunctionMapType type_)
        {
            Type = type_;
        }

        /// <summary>
        /// The base check accepts every name; subclasses may override it.
        /// </summary>
        public virtual bool XmlFuncCheck(string funcName)
        {
            return true;
        }
    }
}
