namespace IxvaRix.Base.Bll
{
    /// <summary>
    /// 日志去向
    /// </summary>
    public enum LogType
    {
        ToFileError,
        ToView,
        ToSyncView,
        ToDriverView
    }

    /// <summary>
    /// 事件类型: the configuration operations that raise the events in EventService.
    /// </summary>
    public enum EventType
    {
        ConfigurationExport,
        ConfigurationImport,
        ConfigurationToDevice,
        DeviceToConfiguration,
        MeasurePointExport,
        AddConfigurationProject,
        OpenConfigurationProject
    }
}
