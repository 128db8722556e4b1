namespace IxvaRix.Infrastructure.Log
{
    /// <summary>
    /// Modes of IpAddressValidator's int type: 0 address, 1 sub mask, 2 gateway, 3 address with
    /// a "/prefix" mask.
    /// </summary>
    public static class IpMaskValidatorMode
    {
        public const int Ip = 0;
        public const int SubMask = 1;
        public const int GateWay = 2;
        public const int IpWithMask = 3;
    }
}
