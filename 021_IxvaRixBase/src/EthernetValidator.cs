/*
 * Accepts an EthernetBaseInfo when all three addresses parse to numbers and the gateway lies in
 * the IP's subnet. Null, or any other type, passes without checks.
 */
using System;

namespace IxvaRix.Base
{
    [Serializable]
    public class EthernetValidator:PropertyValidator
    {
        public EthernetValidator()
        {

        }
        public EthernetValidator(string message) : base(message)
        {
            
        }
        protected override bool IsValid(object context)
        {
            var actual = context as EthernetBaseInfo;
            if (actual==null)
            {
                return true;
            }
            uint ret1, ret2, ret3;
            if (!StringHelper.IpAddressToUint(actual.IpAddr, out ret1))
            {
                return false;
            }
            if (!StringHelper.IpAddressToUint(actual.SubMask, out ret2))
            {
                return false;
            }
            if (!StringHelper.IpAddressToUint(actual.GateWay, out ret3))
            {
                return false;
            }
            return (ret1 & ret2) == (ret3 & ret2);
        }
    }
}
