/*
 * Keeps a list of function maps with at most one entry per Type: Add refuses a map whose Type is
 * already present, and Get finds an entry by a linear search on Type.
 */
using GARDERA.DRALAVIA.SupportPackage.Interface;
using System.Collections.Generic;
namespace GARDERA.DRALAVIA.SupportPackage.Src.XmlParser
{
    public class RunningFuncList
    {
        List<XMLFunctionMap> funMapList = new List<XMLFunctionMap>();

        public XMLFunctionMap Get(XMLFunctionMapType type)
        {
            foreach (XMLFunctionMap funMap in funMapList)
            {
                if (funMap.Type == type)
                {
                    return funMap;
                }
            }
            return null;
        }
        /// <summary>
        /// A duplicate Type returns false and keeps the earlier map; funMap must not be null,
        /// because its Type is read first.
        /// </summary>
        public bool Add(XMLFunctionMap funMap)
        {
            if (Get(funMap.Type) == null)
            {
                funMapList.Add(funMap);
                return true;
            }
            return false;
        }
        /// <summary>
        /// 公共函数
        /// </summary>
        public void Clear()
        {
            funMapList.Clear();
        }
    }
}
