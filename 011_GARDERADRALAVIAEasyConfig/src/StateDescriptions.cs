namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// AccessAuthority enumeration.
    /// </summary>
    public enum AccessAuthority
    {
        /// <summary>
        /// Declaration order fixes the numeric values, starting at 0. Reordering changes any stored
        /// integers.
        /// </summary>
        ReadWrite,
        ReadOnly,
        WriteOnly,
        Invisible,
        // DL/T 645 access levels (part 005); Read and Write are the DL/T 645 names of ReadOnly and WriteOnly.
        OPERATOR,
        NONE,
        Class2,
        Unidirectional,
        APP_1,
        APP_2,
        Read = ReadOnly,
        Write = WriteOnly
    }

    /// <summary>
    /// The communication type.
    /// </summary>
    public enum CommType
    {
        /// <summary>
        /// Values are ordinal from 0, so new entries belong at the end to keep stored values valid.
        /// </summary>
        ModbusRtu,
        ModbusTcp,
        TcpRtu,
        RemoteRtu,
        DevModelInHeaderWithFixedAddrModbusRtu,
        DevModelInHeaderWithFixedAddrModbusTcp,
        Profibus,
        Dlt645Rtu,
        Dlt645TcpRtu,
        Dlt645RemoteRtu,
        QualatiaRtu,
        Cloud,
        SocketBridgeModbusTcp,
        SocketBridgeRtu,
        TcpRtuDevice,
        PqMqttModbusTcp,
        RcMqtt350Modbus,
        ProfibusTcp,
        FactoryModbus,
        Infrared,
        UserDefined
    }

    /// <summary>
    /// ConfigableState enumeration.
    /// </summary>
    public enum ConfigableState
    {
        /// <summary>
        /// Hidden is a third state beside the enabled and disabled ones.
        /// </summary>
        Enable,
        Disable,
        Hidden,
        ViewOnly
    }
}
