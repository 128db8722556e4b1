/*
 * Builds a fixed catalogue of ServiceErrorCode instances, one per service failure, and exposes
 * each through a static property. A single static constructor fills every property from four
 * inputs: an ErrorCodeType category, a number within that category, a localized message from
 * Properties.Resources, and the ServiceErrorCodeType value. The setters are private, so after type
 * initialization callers can only read the shared instances. No call order is needed, because the
 * runtime initializes everything before the first access to any member. Numbering runs within each
 * category, so the same number can mean different failures in different categories.
 */
namespace IxvaRix.Base.Entity
{
    /// <summary>
    /// Every public member is a get-only static property set in the static constructor below. A new
    /// property has to be assigned there as well. Otherwise it stays null for the life of the
    /// process, because nothing else in the class writes to it. Callers receive the same instance
    /// on every read of a given property. Within each category the numbers run from 1 upward with
    /// no gaps or repeats: Programmable 1–2, Synchronization 1–4, ComDevice 1–10, DriverTemplate
    /// 1–2, Driver 1–29, MeasurePoint 1–7, Device 1–8, Channel 1–2, Project 1–7, Base 1–9.
    /// </summary>
    public static class ServiceErrorCodeSources
    {
        #region 静态构造函数
        /// <summary>
        /// The runtime runs this constructor exactly once, before the first read of any property of
        /// the class. Each Properties.Resources message is therefore looked up once, at that
        /// moment, using whatever resource culture is in effect then. If any lookup or constructor
        /// call throws, the runtime wraps the error in a TypeInitializationException, and every
        /// later access to the class fails the same way. The formula, group and file blocks further
        /// down all use ErrorCodeType.Driver and share one sequence of numbers. Formula takes
        /// 24–29, group takes 15–23 and file takes 1–14, so the next Driver code would be 30
        /// whichever block it belongs to. Every entry, including ServiceOk, is created with
        /// ServiceErrorCodeType.Error.
        /// </summary>
        static ServiceErrorCodeSources()
        {
            #region 可编程相关
            //[可编程]-硬件数据错误
            ServiceLorretorDesignerMiss = new ServiceErrorCode(ErrorCodeType.Programmable, 1, Properties.Resources.ServiceLorretorDesignerMiss, ServiceErrorCodeType.Error);
            //[可编程]-子程序执行失败
            ServiceProgrammableFailed = new ServiceErrorCode(ErrorCodeType.Programmable, 2, Properties.Resources.ServiceProgrammableFailed, ServiceErrorCodeType.Error);
            #endregion

            #region 通道同步
            //[同步]-驱动与点表不同步
            ServiceSyncDriverFailed = new ServiceErrorCode(ErrorCodeType.Synchronization, 4, Properties.Resources.ServiceSyncDriverFailed, ServiceErrorCodeType.Error);
            //[同步]-导出可编程程序失败
            ServiceProgrammableExportFailed = new ServiceErrorCode(ErrorCodeType.Synchronization, 3, Properties.Resources.ServiceProgrammableExportFailed, ServiceErrorCodeType.Error);
            //[同步]-同步底层数据到装置失败
            ServiceSyncToDeviceFailed = new ServiceErrorCode(ErrorCodeType.Synchronization, 2, Properties.Resources.ServiceSyncToDeviceFailed, ServiceErrorCodeType.Error);
            //[同步]-从装置中同步数据失败
            ServiceSyncToLocalFailed = new ServiceErrorCode(ErrorCodeType.Synchronization, 1, Properties.Resources.ServiceSyncToLocalFailed, ServiceErrorCodeType.Error);
            #endregion

            #region 设备底层数据相关
            //[底层ComDevice数据]-对端设备底层数据更新
            ServiceDeviceDataReplaced = new ServiceErrorCode(ErrorCodeType.ComDevice, 10, Properties.Resources.ServiceDeviceDataReplaced, ServiceErrorCodeType.Error);
            //[底层ComDevice数据]-导数据库时出错
            ServiceDatabaseError = new ServiceErrorCode(ErrorCodeType.ComDevice, 9, Properties.Resources.ServiceDatabaseError, ServiceErrorCodeType.Error);
            //[底层ComDevice数据]-两端版本不一致
            ServiceDeviceDataVersionError = new ServiceErrorCode(ErrorCodeType.ComDevice, 8, Properties.Resources.ServiceDeviceDataVersionError, ServiceErrorCodeType.Error);
            //[底层ComDevice数据]-读装置IO错误
            ServiceDeviceDataIoError = new ServiceErrorCode(ErrorCodeType.ComDevice, 7, Properties.Resources.ServiceDeviceDataIoError, ServiceErrorCodeType.Error);
            //[底层ComDevice数据]-内存数据区出错
            ServiceDeviceDataBufferError = new ServiceErrorCode(ErrorCodeType.ComDevice, 6, Properties.Resources.ServiceDeviceDataBufferError, ServiceErrorCodeType.Error);
            //[底层ComDevice数据]-装置有效数据区数值非法（FXFF）
            ServiceDeviceDataInvalidData = new ServiceErrorCode(ErrorCodeType.ComDevice, 5, Properties.Resources.ServiceDeviceDataInvalidData, ServiceErrorCodeType.Error);
            //[底层ComDevice数据]-数据指针非法（FXFF）
            ServiceDeviceDataInvalidPointer = new ServiceErrorCode(ErrorCodeType.ComDevice, 4, Properties.Resources.ServiceDeviceDataInvalidPointer, ServiceErrorCodeType.Error);
            //[底层ComDevice数据]-解析装置内容失败
            ServiceDeviceDataParseFailed = new ServiceErrorCode(ErrorCodeType.ComDevice, 3, Properties.Resources.ServiceDeviceDataParseFailed, ServiceErrorCodeType.Error);
            //[底层ComDevice数据]-读取装置内容失败
            ServiceDeviceDataReadFailed = new ServiceErrorCode(ErrorCodeType.ComDevice, 2, Properties.Resources.ServiceDeviceDataReadFailed, ServiceErrorCodeType.Error);
            //[底层ComDevice数据]-存储装置内容失败
            ServiceDeviceDataStoreFailed = new ServiceErrorCode(ErrorCodeType.ComDevice, 1, Properties.Resources.ServiceDeviceDataStoreFailed, ServiceErrorCodeType.Error);
            #endregion

            #region 驱动模板相关
            //[驱动模板]-驱动模板文件不存在
            ServiceDriverTemplateMiss = new ServiceErrorCode(ErrorCodeType.DriverTemplate, 2, Properties.Resources.ServiceDriverTemplateMiss, ServiceErrorCodeType.Error);
            //[驱动模板]-驱动模板导入失败
            ServiceDriverTemplateImportFailed = new ServiceErrorCode(ErrorCodeType.DriverTemplate, 1, Properties.Resources.ServiceDriverTemplateImportFailed, ServiceErrorCodeType.Error);
            #endregion

            #region 驱动公式相关
            //[驱动公式]-公式不可复制
            ServiceDriverFormulaCannotCopy = new ServiceErrorCode(ErrorCodeType.Driver, 29, Properties.Resources.ServiceDriverFormulaCannotCopy, ServiceErrorCodeType.Error);
            //[驱动公式]-没有找到节点
            ServiceDriverTreeNodeMiss = new ServiceErrorCode(ErrorCodeType.Driver, 28, Properties.Resources.ServiceDriverTreeNodeMiss, ServiceErrorCodeType.Error);
            //[驱动公式]-点位粘贴失败
            ServiceDriverMeasurePointPasteFaild = new ServiceErrorCode(ErrorCodeType.Driver, 27, Properties.Resources.ServiceDriverMeasurePointPasteFaild, ServiceErrorCodeType.Error);
            //[驱动公式]-点位代码查询失败
            ServiceDriverMeasurePointCodeQueryFailed = new ServiceErrorCode(ErrorCodeType.Driver, 26, Properties.Resources.ServiceDriverMeasurePointCodeQueryFailed, ServiceErrorCodeType.Error);
            //[驱动公式]-驱动文件恢复失败
            ServiceDriverRecoveryFailed = new ServiceErrorCode(ErrorCodeType.Driver, 25, Properties.Resources.ServiceDriverRecoveryFailed, ServiceErrorCodeType.Error);
            //[驱动公式]-新建点失败
            ServiceDriverMeasurePointAddFailed = new ServiceErrorCode(ErrorCodeType.Driver, 24, Properties.Resources.ServiceDriverMeasurePointAddFailed, ServiceErrorCodeType.Error);
            #endregion

            #region 驱动文件分组相关
            //[驱动文件分组]-分组不可粘贴
            ServiceGroupCannotPaste = new ServiceErrorCode(ErrorCodeType.Driver, 23, Properties.Resources.ServiceGroupCannotPaste, ServiceErrorCodeType.Error);
            //[驱动文件分组]-分组复制失败
            ServiceDriverGroupCopyFailed = new ServiceErrorCode(ErrorCodeType.Driver, 22, Properties.Resources.ServiceDriverGroupCopyFailed, ServiceErrorCodeType.Error);
            //[驱动文件分组]-驱动文件粘贴失败
            ServiceDriverPasteFailed = new ServiceErrorCode(ErrorCodeType.Driver, 21, Properties.Resources.ServiceDriverPasteFailed, ServiceErrorCodeType.Error);
            //[驱动文件分组]-复制Driver文件失败
            ServiceDriverCopyFailed = new ServiceErrorCode(ErrorCodeType.Driver, 20, Properties.Resources.ServiceDriverCopyFailed, ServiceErrorCodeType.Error);
            //[驱动文件分组]-拖动后更新位置失败
            ServiceDriverPostionUpdateFailed = new ServiceErrorCode(ErrorCodeType.Driver, 19, Properties.Resources.ServiceDriverPostionUpdateFailed, ServiceErrorCodeType.Error);
            //[驱动文件分组]-点位不可粘贴
            ServiceMeasurePointCannotPaste = new ServiceErrorCode(ErrorCodeType.Driver, 18, Properties.Resources.ServiceMeasurePointCannotPaste, ServiceErrorCodeType.Error);
            //[驱动文件分组]-复制点位失败
            SerivceCopyDriverMeasurePointFailed = new ServiceErrorCode(ErrorCodeType.Driver, 17, Properties.Resources.SerivceCopyDriverMeasurePointFailed, ServiceErrorCodeType.Error);
            //[驱动文件分组]-更新点位顺序失败
            ServiceUpdateMeasurePointOrderFailed = new ServiceErrorCode(ErrorCodeType.Driver, 16, Properties.Resources.ServiceUpdateMeasurePointOrderFailed, ServiceErrorCodeType.Error);
            //[驱动文件分组]-更新分组顺序失败
            ServiceUpdateGroupOrderFailed = new ServiceErrorCode(ErrorCodeType.Driver, 15, Properties.Resources.ServiceUpdateGroupOrderFailed, ServiceErrorCodeType.Error);
            #endregion

            #region Driver相关
            //[Driver文件]-Driver文件不存在
            ServiceDriverFileMiss = new ServiceErrorCode(ErrorCodeType.Driver, 14, Properties.Resources.ServiceDriverFileMiss, ServiceErrorCodeType.Error);
            //[Driver文件]-Driver文件错误
            ServiceDriverFileInvalid = new ServiceErrorCode(ErrorCodeType.Driver, 13, Properties.Resources.ServiceDriverFileInvalid, ServiceErrorCodeType.Error);
            //[Driver文件]-驱动分析失败
            ServiceDriverAnalysisFailed = new ServiceErrorCode(ErrorCodeType.Driver, 12, Properties.Resources.ServiceDriverAnalysisFailed, ServiceErrorCodeType.Error);
            //[Driver文件]-项目中驱动数量已超过最大上限
            ServiceDriverGroupOverflow = new ServiceErrorCode(ErrorCodeType.Driver, 11, Properties.Resources.ServiceDriverGroupOverflow, ServiceErrorCodeType.Error);
            //[Driver文件]-保存驱动失败
            ServiceDriverSaveFailed = new ServiceErrorCode(ErrorCodeType.Driver, 10, Properties.Resources.ServiceDriverSaveFailed, ServiceErrorCodeType.Error);
            //[Driver文件]-更新Driver数据库失败
            ServiceDriverUpdateFailed = new ServiceErrorCode(ErrorCodeType.Driver, 9, Properties.Resources.ServiceDriverUpdateFailed, ServiceErrorCodeType.Error);
            //[Driver文件]-驱动对象中无法再新建点
            ServiceDriverMeasurePointOverflow = new ServiceErrorCode(ErrorCodeType.Driver, 8, Properties.Resources.ServiceDriverMeasurePointOverflow, ServiceErrorCodeType.Error);
            //[Driver文件]-不可重命名分组或文件
            ServiceDriverFolderCannotRename = new ServiceErrorCode(ErrorCodeType.Driver, 7, Properties.Resources.ServiceDriverFolderCannotRename, ServiceErrorCodeType.Error);
            //[Driver文件]-新建驱动失败
            ServiceDriverAddFailed = new ServiceErrorCode(ErrorCodeType.Driver, 6, Properties.Resources.ServiceDriverAddFailed, ServiceErrorCodeType.Error);
            //[Driver文件]-Driver导出失败
            ServiceDriverExportFailed = new ServiceErrorCode(ErrorCodeType.Driver, 5, Properties.Resources.ServiceDriverExportFailed, ServiceErrorCodeType.Error);
            //[Driver文件]-驱动文件名或驱动名重复
            ServiceDriverExist = new ServiceErrorCode(ErrorCodeType.Driver, 4, Properties.Resources.ServiceDriverExist, ServiceErrorCodeType.Error);
            //[Driver文件]-驱动导入失败
            ServiceDriverImportFailed = new ServiceErrorCode(ErrorCodeType.Driver, 3, Properties.Resources.ServiceDriverImportFailed, ServiceErrorCodeType.Error);
            //[Driver文件]-删除驱动失败
            ServiceDriverDeleteFailed = new ServiceErrorCode(ErrorCodeType.Driver, 2, Properties.Resources.ServiceDriverDeleteFailed, ServiceErrorCodeType.Error);
            //[Driver文件]-查询Driver库出错
            ServiceDriverQueryFailed = new ServiceErrorCode(ErrorCodeType.Driver, 1, Properties.Resources.ServiceDriverQueryFailed, ServiceErrorCodeType.Error);
            #endregion

            #region 点表相关
            //[点表]-配置文件已存在
            ServiceConfigFileExist = new ServiceErrorCode(ErrorCodeType.MeasurePoint, 7, Properties.Resources.ServiceConfigFileExist, ServiceErrorCodeType.Error);
            //[点表]-点表文件已存在
            ServiceMeasurePointFileExist = new ServiceErrorCode(ErrorCodeType.MeasurePoint, 6, Properties.Resources.ServiceMeasurePointFileExist, ServiceErrorCodeType.Error);
            //[点表]-导出点表文件失败
            ServiceMeasurePointExportFailed = new ServiceErrorCode(ErrorCodeType.MeasurePoint, 5, Properties.Resources.ServiceMeasurePointExportFailed, ServiceErrorCodeType.Error);
            //[点表]-删除可编程点失败
            ServiceDeleteProgrammableMeasurePointFailed = new ServiceErrorCode(ErrorCodeType.MeasurePoint, 4, Properties.Resources.ServiceDeleteProgrammableMeasurePointFailed, ServiceErrorCodeType.Error);
            //[点表]-用户删除定制点失败
            ServiceDeleteCustomizedMeasurePointFailed = new ServiceErrorCode(ErrorCodeType.MeasurePoint, 3, Properties.Resources.ServiceDeleteCustomizedMeasurePointFailed, ServiceErrorCodeType.Error);
            //[点表]-相关点表操作失败
            ServiceMeasurePointQueryError = new ServiceErrorCode(ErrorCodeType.MeasurePoint, 2, Properties.Resources.ServiceMeasurePointQueryError, ServiceErrorCodeType.Error);
            //[点表]-已定制测点达到上限
            ServiceMeasurePointOverflow = new ServiceErrorCode(ErrorCodeType.MeasurePoint, 1, Properties.Resources.ServiceMeasurePointOverflow, ServiceErrorCodeType.Error);
            #endregion

            #region 装置相关
            //[装置]-设备数据查询出错
            ServiceQueryDeviceDataError = new ServiceErrorCode(ErrorCodeType.Device, 8, Properties.Resources.ServiceQueryDeviceDataError, ServiceErrorCodeType.Error);
            //[装置]-复制设备出错
            ServiceCopyDeviceFailed = new ServiceErrorCode(ErrorCodeType.Device, 7, Properties.Resources.ServiceCopyDeviceFailed, ServiceErrorCodeType.Error);
            //[装置]-删除设备出错
            ServiceDeleteDeviceFailed = new ServiceErrorCode(ErrorCodeType.Device, 6, Properties.Resources.ServiceDeleteDeviceFailed, ServiceErrorCodeType.Error);
            //[装置]-新增设备出错
            ServiceAddDeviceError = new ServiceErrorCode(ErrorCodeType.Device, 5, Properties.Resources.ServiceAddDeviceError, ServiceErrorCodeType.Error);
            //[装置]-创建设备数据出错
            ServiceAddDeviceDataError = new ServiceErrorCode(ErrorCodeType.Device, 4, Properties.Resources.ServiceAddDeviceDataError, ServiceErrorCodeType.Error);
            //[装置]-通道类型为非通信规约
            ServiceDeviceCannotSync = new ServiceErrorCode(ErrorCodeType.Device, 3, Properties.Resources.ServiceDeviceCannotSync, ServiceErrorCodeType.Error);
            //[装置]-子通道不可新增后置机
            ServiceChannelCannotDevice = new ServiceErrorCode(ErrorCodeType.Device, 2, Properties.Resources.ServiceChannelCannotDevice, ServiceErrorCodeType.Error);
            //[装置]-后置机无法被复制
            ServiceDeviceCannotCopy = new ServiceErrorCode(ErrorCodeType.Device, 1, Properties.Resources.ServiceDeviceCannotCopy, ServiceErrorCodeType.Error);
            #endregion

            //[通道]-规约已达上限
            ServiceMasterStationOverflow = new ServiceErrorCode(ErrorCodeType.Channel, 2, Properties.Resources.ServiceMasterStationOverflow, ServiceErrorCodeType.Error);
            //[通道]-复制末端通道失败
            ServiceCopyForwardChannelFailed = new ServiceErrorCode(ErrorCodeType.Channel, 1, Properties.Resources.ServiceCopyForwardChannelFailed, ServiceErrorCodeType.Error);


            #region 项目相关
            //[项目]-项目文件已存在
            ServiceProjectFileExist = new ServiceErrorCode(ErrorCodeType.Project, 7, Properties.Resources.ServiceProjectFileExist, ServiceErrorCodeType.Error);
            //[项目]-打开项目文件发生错误
            ServiceProjectFileInvalid = new ServiceErrorCode(ErrorCodeType.Project, 6, Properties.Resources.ServiceProjectFileInvalid, ServiceErrorCodeType.Error);
            //[项目]-项目文件不存在
            ServiceProjectFileMiss = new ServiceErrorCode(ErrorCodeType.Project, 5, Properties.Resources.ServiceProjectFileMiss, ServiceErrorCodeType.Error);
            //[项目]-创建项目出错
            ServiceCreateProjectFailed = new ServiceErrorCode(ErrorCodeType.Project, 4, Properties.Resources.ServiceCreateProjectFailed, ServiceErrorCodeType.Error);
            //[项目]-当前项目未打开
            ServiceProjectNotOpened = new ServiceErrorCode(ErrorCodeType.Project, 3, Properties.Resources.ServiceProjectNotOpened, ServiceErrorCodeType.Error);
            //[项目]-打开项目文件出错
            ServiceProjectFileError = new ServiceErrorCode(ErrorCodeType.Project, 2, Properties.Resources.ServiceProjectFileError, ServiceErrorCodeType.Error);
            //[项目]-项目已存在
            ServiceProjectExist = new ServiceErrorCode(ErrorCodeType.Project, 1, Properties.Resources.ServiceProjectExist, ServiceErrorCodeType.Error);
            #endregion

            //[基础]-删除数据出错
            ServiceDeleteDataFailed = new ServiceErrorCode(ErrorCodeType.Base, 9, Properties.Resources.ServiceDeleteDataFailed, ServiceErrorCodeType.Error);
            //[基础]-导出项目出错
            ServiceProjectExportFailed = new ServiceErrorCode(ErrorCodeType.Base, 8, Properties.Resources.ServiceProjectExportFailed, ServiceErrorCodeType.Error);
            //[基础]-打开项目出错
            ServiceOpenProjectFailed = new ServiceErrorCode(ErrorCodeType.Base, 7, Properties.Resources.ServiceOpenProjectFailed, ServiceErrorCodeType.Error);
            //[基础]-函数功能未实现
            ServiceNotImplemented = new ServiceErrorCode(ErrorCodeType.Base, 6, Properties.Resources.ServiceNotImplemented, ServiceErrorCodeType.Error);
            //[基础]-操作取消
            ServiceCancel = new ServiceErrorCode(ErrorCodeType.Base, 5, Properties.Resources.ServiceCancel, ServiceErrorCodeType.Error);
            //[基础]-选项文件错误
            ServiceOptionFileInvalid = new ServiceErrorCode(ErrorCodeType.Base, 4, Properties.Resources.ServiceOptionFileInvalid, ServiceErrorCodeType.Error);
            //[基础]-机型文件不存在
            ServiceProtocolFileMiss = new ServiceErrorCode(ErrorCodeType.Base, 3, Properties.Resources.ServiceProtocolFileMiss, ServiceErrorCodeType.Error);
            //[基础]-装置类型文件不存在
            ServiceDeviceModeFileMiss = new ServiceErrorCode(ErrorCodeType.Base, 2, Properties.Resources.ServiceDeviceModeFileMiss, ServiceErrorCodeType.Error);
            //[基础]-初始化失败
            ServiceInitializeFailed = new ServiceErrorCode(ErrorCodeType.Base, 1, Properties.Resources.ServiceInitializeFailed, ServiceErrorCodeType.Error);

            // The success entry is the only one in the Ok category, and it uses number 0. Every
            // failure category starts its numbering at 1, so number 0 alone does not identify this
            // entry. ServiceUnknown below also uses 0, and the two are told apart only by
            // category.
            ServiceOk = new ServiceErrorCode(ErrorCodeType.Ok, 0, Properties.Resources.ServiceOk, ServiceErrorCodeType.Error);
            // The Unknown category holds just this entry, with number 0. Its message comes from
            // the ServiceUnknownError resource, whose key does not match the property name. This
            // is the only entry here where the resource key differs from the property name.
            ServiceUnknown = new ServiceErrorCode(ErrorCodeType.Unknown, 0, Properties.Resources.ServiceUnknownError, ServiceErrorCodeType.Error);

        }
        #endregion

        #region front_system
        /// <summary>
        /// 操作成功
        /// </summary>
        public static ServiceErrorCode ServiceOk { get; private set; }

        /// <summary>
        /// 未知错误
        /// </summary>
        public static ServiceErrorCode ServiceUnknown { get; private set; }
        #endregion

        #region 基础类
        /// <summary>
        /// 初始化失败
        /// </summary>
        public static ServiceErrorCode ServiceInitializeFailed { get; private set; }

        /// <summary>
        /// 装置类型文件不存在
        /// </summary>
        public static ServiceErrorCode ServiceDeviceModeFileMiss { get; private set; }

        /// <summary>
        /// 机型文件不存在
        /// </summary>
        public static ServiceErrorCode ServiceProtocolFileMiss { get; private set; }

        /// <summary>
        /// 选项文件错误
        /// </summary>
        public static ServiceErrorCode ServiceOptionFileInvalid { get; private set; }

        /// <summary>
        /// 操作取消
        /// </summary>
        public static ServiceErrorCode ServiceCancel { get; private set; }

        /// <summary>
        /// 函数功能未实现
        /// </summary>
        public static ServiceErrorCode ServiceNotImplemented { get; private set; }

        /// <summary>
        /// 打开项目出错
        /// </summary>
        public static ServiceErrorCode ServiceOpenProjectFailed { get; private set; }

        /// <summary>
        /// 导出项目出错
        /// </summary>
        public static ServiceErrorCode ServiceProjectExportFailed { get; private set; }

        /// <summary>
        /// 删除数据出错
        /// </summary>
        public static ServiceErrorCode ServiceDeleteDataFailed { get; private set; }
        #endregion

        #region 项目相关
        /// <summary>
        /// 项目已存在
        /// </summary>
        public static ServiceErrorCode ServiceProjectExist { get; private set; }

        /// <summary>
        /// 打开项目文件出错
        /// </summary>
        public static ServiceErrorCode ServiceProjectFileError { get; private set; }

        /// <summary>
        /// 当前项目未打开
        /// </summary>
        public static ServiceErrorCode ServiceProjectNotOpened { get; private set; }

        /// <summary>
        /// 创建项目出错
        /// </summary>
        public static ServiceErrorCode ServiceCreateProjectFailed { get; private set; }

        /// <summary>
        /// 项目文件不存在
        /// </summary>
        public static ServiceErrorCode ServiceProjectFileMiss { get; private set; }
        
        /// <summary>
        /// 打开项目文件发生错误
        /// </summary>
        public static ServiceErrorCode ServiceProjectFileInvalid{ get; private set; }

        /// <summary>
        /// 项目文件已存在
        /// </summary>
        public static ServiceErrorCode ServiceProjectFileExist { get; private set; }
        #endregion

        #region 通道相关
        /// <summary>
        /// 复制末端通道失败
        /// </summary>
        public static ServiceErrorCode ServiceCopyForwardChannelFailed { get; private set; }

        /// <summary>
        /// 规约已达上限
        /// </summary>
        public static ServiceErrorCode ServiceMasterStationOverflow { get; private set; }
        #endregion

        #region 装置相关
        /// <summary>
        /// 通道类型为非通信规约
        /// </summary>
        public static ServiceErrorCode ServiceDeviceCannotSync { get; private set; }

        /// <summary>
        /// 创建装置数据出错
        /// </summary>
        public static ServiceErrorCode ServiceAddDeviceDataError { get;private set; }

        /// <summary>
        /// 新增装置出错
        /// </summary>
        public static ServiceErrorCode ServiceAddDeviceError { get; private set; }

        /// <summary>
        /// 删除设备出错
        /// </summary>
        public static ServiceErrorCode ServiceDeleteDeviceFailed { get; private set; }

        /// <summary>
        /// 复制设备出错
        /// </summary>
        public static ServiceErrorCode ServiceCopyDeviceFailed { get; private set; }

        /// <summary>
        /// 子通道不可新增后置机
        /// </summary>
        public static ServiceErrorCode ServiceChannelCannotDevice { get; private set; }

        /// <summary>
        /// 后置机无法被复制
        /// </summary>
        public static ServiceErrorCode ServiceDeviceCannotCopy { get; private set; }
        #endregion

        #region 装置相关
        /// <summary>
        /// 设备数据查询出错
        /// </summary>
        public static ServiceErrorCode ServiceQueryDeviceDataError { get; private set; }
        #endregion

        #region 点表相关
        /// <summary>
        /// 已定制测点达到上限
        /// </summary>
        public static ServiceErrorCode ServiceMeasurePointOverflow { get; private set; }

        /// <summary>
        /// 相关点表操作失败
        /// </summary>
        public static ServiceErrorCode ServiceMeasurePointQueryError { get; private set; }

        /// <summary>
        /// 用户删除定制点失败
        /// </summary>
        public static ServiceErrorCode ServiceDeleteCustomizedMeasurePointFailed { get; private set; }

        /// <summary>
        /// 删除可编程点失败
        /// </summary>
        public static ServiceErrorCode ServiceDeleteProgrammableMeasurePointFailed { get; private set; }

        /// <summary>
        /// 导出点表文件失败
        /// </summary>
        public static ServiceErrorCode ServiceMeasurePointExportFailed { get; private set; }

        /// <summary>
        /// 点表文件已存在
        /// </summary>
        public static ServiceErrorCode ServiceMeasurePointFileExist { get; private set; }

        /// <summary>
        /// 配置文件已存在
        /// </summary>
        public static ServiceErrorCode ServiceConfigFileExist { get; private set; }

        #endregion

        #region 驱动文件相关
        /// <summary>
        /// 查询Driver库出错
        /// </summary>
        public static ServiceErrorCode ServiceDriverQueryFailed { get; private set; }

        /// <summary>
        /// 删除驱动失败
        /// </summary>
        public static ServiceErrorCode ServiceDriverDeleteFailed { get; private set; }

        /// <summary>
        /// 驱动导入失败
        /// </summary>
        public static ServiceErrorCode ServiceDriverImportFailed { get; private set; }

        /// <summary>
        /// 驱动文件名或驱动名重复
        /// </summary>
        public static ServiceErrorCode ServiceDriverExist { get; private set; }

        /// <summary>
        /// Driver导出失败
        /// </summary>
        public static ServiceErrorCode ServiceDriverExportFailed { get; private set; }

        /// <summary>
        /// 新建驱动失败
        /// </summary>
        public static ServiceErrorCode ServiceDriverAddFailed { get; private set; }

        /// <summary>
        /// 不可重命名分组或文件
        /// </summary>
        public static ServiceErrorCode ServiceDriverFolderCannotRename { get; private set; }

        /// <summary>
        /// 驱动对象中无法再新建点
        /// </summary>
        public static ServiceErrorCode ServiceDriverMeasurePointOverflow { get; private set; }

        /// <summary>
        /// 更新Driver数据库失败
        /// </summary>
        public static ServiceErrorCode ServiceDriverUpdateFailed { get; private set; }

        /// <summary>
        /// 保存驱动失败
        /// </summary>
        public static ServiceErrorCode ServiceDriverSaveFailed { get; private set; }

        /// <summary>
        /// 项目中驱动数量已超过最大上限
        /// </summary>
        public static ServiceErrorCode ServiceDriverGroupOverflow { get; private set; }

        /// <summary>
        /// 驱动分析失败
        /// </summary>
        public static ServiceErrorCode ServiceDriverAnalysisFailed { get; private set; }

        /// <summary>
        /// Driver文件错误
        /// </summary>
        public static ServiceErrorCode ServiceDriverFileInvalid { get; private set; }

        /// <summary>
        /// Driver文件不存在
        /// </summary>
        public static ServiceErrorCode ServiceDriverFileMiss { get; private set; }

        #endregion

        #region 驱动文件分组相关
        /// <summary>
        /// 更新分组顺序失败
        /// </summary>
        public static ServiceErrorCode ServiceUpdateGroupOrderFailed { get; private set; }

        /// <summary>
        /// 更新点位顺序失败
        /// </summary>
        public static ServiceErrorCode ServiceUpdateMeasurePointOrderFailed { get; private set; }

        /// <summary>
        /// 复制点位失败
        /// </summary>
        public static ServiceErrorCode SerivceCopyDriverMeasurePointFailed { get; private set; }

        /// <summary>
        /// 点位不可粘贴
        /// </summary>
        public static ServiceErrorCode ServiceMeasurePointCannotPaste { get; private set; }

        /// <summary>
        /// 拖动后更新位置失败
        /// </summary>
        public static ServiceErrorCode ServiceDriverPostionUpdateFailed { get; private set; }

        /// <summary>
        /// 复制Driver文件失败
        /// </summary>
        public static ServiceErrorCode ServiceDriverCopyFailed { get; private set; }

        /// <summary>
        /// 驱动文件粘贴失败
        /// </summary>
        public static ServiceErrorCode ServiceDriverPasteFailed { get; private set; }

        /// <summary>
        /// 分组复制失败
        /// </summary>
        public static ServiceErrorCode ServiceDriverGroupCopyFailed { get; private set; }

        /// <summary>
        /// 分组不可粘贴
        /// </summary>
        public static ServiceErrorCode ServiceGroupCannotPaste { get; private set; }

        #endregion

        #region 驱动公式相关

        /// <summary>
        /// 新建点失败
        /// </summary>
        public static ServiceErrorCode ServiceDriverMeasurePointAddFailed { get; private set; }

        /// <summary>
        /// 驱动文件恢复失败
        /// </summary>
        public static ServiceErrorCode ServiceDriverRecoveryFailed { get; private set; }

        /// <summary>
        /// 点位代码查询失败
        /// </summary>
        public static ServiceErrorCode ServiceDriverMeasurePointCodeQueryFailed { get; private set; }

        /// <summary>
        /// 点位粘贴失败
        /// </summary>
        public static ServiceErrorCode ServiceDriverMeasurePointPasteFaild { get; private set; }
        
        /// <summary>
        /// 没有找到节点
        /// </summary>
        public static ServiceErrorCode ServiceDriverTreeNodeMiss{ get; private set; }
        
        /// <summary>
        /// 公式不可复制
        /// </summary>
        public static ServiceErrorCode ServiceDriverFormulaCannotCopy{ get; private set; }

        /// <summary>
        /// 驱动模板导入失败
        /// </summary>
        public static ServiceErrorCode ServiceDriverTemplateImportFailed { get; private set; }

        /// <summary>
        /// 驱动模板文件不存在
        /// </summary>
        public static ServiceErrorCode ServiceDriverTemplateMiss { get; private set; }
        #endregion

        #region 底层ComDevice数据相关
        /// <summary>
        /// 存储装置内容失败
        /// </summary>
        public static ServiceErrorCode ServiceDeviceDataStoreFailed { get; private set; }

        /// <summary>
        /// 读取装置内容失败
        /// </summary>
        public static ServiceErrorCode ServiceDeviceDataReadFailed { get; private set; }

        /// <summary>
        /// 解析装置内容失败
        /// </summary>
        public static ServiceErrorCode ServiceDeviceDataParseFailed { get; private set; }

        /// <summary>
        /// 数据指针非法（FXFF）
        /// </summary>
        public static ServiceErrorCode ServiceDeviceDataInvalidPointer { get; private set; }

        /// <summary>
        /// 装置有效数据区数值非法（FXFF）
        /// </summary>
        public static ServiceErrorCode ServiceDeviceDataInvalidData { get; private set; }

        /// <summary>
        /// 内存数据区出错
        /// </summary>
        public static ServiceErrorCode ServiceDeviceDataBufferError { get; private set; }

        /// <summary>
        /// 读装置IO错误
        /// </summary>
        public static ServiceErrorCode ServiceDeviceDataIoError { get; private set; }

        /// <summary>
        /// 两端版本不一致
        /// </summary>
        public static ServiceErrorCode ServiceDeviceDataVersionError { get; private set; }

        /// <summary>
        /// 导数据库时出错
        /// </summary>
        public static ServiceErrorCode ServiceDatabaseError { get; private set; }

        /// <summary>
        /// 对端设备底层数据更新
        /// </summary>
        public static ServiceErrorCode ServiceDeviceDataReplaced { get; private set; }

        /// <summary>
        /// 从装置中同步数据失败
        /// </summary>
        public static ServiceErrorCode ServiceSyncToLocalFailed { get; private set; }

        /// <summary>
        /// 同步底层数据到装置失败
        /// </summary>
        public static ServiceErrorCode ServiceSyncToDeviceFailed { get; private set; }
        #endregion

        #region 通道同步相关
        /// <summary>
        /// 导出可编程程序失败
        /// </summary>
        public static ServiceErrorCode ServiceProgrammableExportFailed { get; private set; }

        /// <summary>
        /// 驱动与点表不同步
        /// </summary>
        public static ServiceErrorCode ServiceSyncDriverFailed { get; private set; }
        #endregion

        #region 可编程相关
        /// <summary>
        /// 硬件数据错误
        /// </summary>
        public static ServiceErrorCode ServiceLorretorDesignerMiss { get; private set; }

        /// <summary>
        /// 子程序执行失败
        /// </summary>
        public static ServiceErrorCode ServiceProgrammableFailed { get; private set; }
        #endregion

    }
}
