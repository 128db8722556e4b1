// Strongly typed access to Properties/Resources.resx (written to match the keys the code reads).
namespace IxvaRix.Base.Properties
{
    using System.Globalization;
    using System.Resources;

    public class Resources
    {
        private static ResourceManager resourceMan;

        internal Resources()
        {
        }

        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("IxvaRix.Base.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        public static CultureInfo Culture { get; set; }

        public static string AppdataPathCheck
        {
            get { return ResourceManager.GetString("AppdataPathCheck", Culture); }
        }

        public static string AppdataPathCheckSystem
        {
            get { return ResourceManager.GetString("AppdataPathCheckSystem", Culture); }
        }

        public static string ComDeviceModel1304
        {
            get { return ResourceManager.GetString("ComDeviceModel1304", Culture); }
        }

        public static string ComDeviceModel1304J
        {
            get { return ResourceManager.GetString("ComDeviceModel1304J", Culture); }
        }

        public static string ComDeviceModel1308
        {
            get { return ResourceManager.GetString("ComDeviceModel1308", Culture); }
        }

        public static string ComDeviceModel1380
        {
            get { return ResourceManager.GetString("ComDeviceModel1380", Culture); }
        }

        public static string ComDeviceModelIsmartGate1
        {
            get { return ResourceManager.GetString("ComDeviceModelIsmartGate1", Culture); }
        }

        public static string ComDeviceModelIsmartGate2
        {
            get { return ResourceManager.GetString("ComDeviceModelIsmartGate2", Culture); }
        }

        public static string ConstantVariable
        {
            get { return ResourceManager.GetString("ConstantVariable", Culture); }
        }

        public static string ConstantVariableName
        {
            get { return ResourceManager.GetString("ConstantVariableName", Culture); }
        }

        public static string CustomizedVariable
        {
            get { return ResourceManager.GetString("CustomizedVariable", Culture); }
        }

        public static string CustomizedVariableName
        {
            get { return ResourceManager.GetString("CustomizedVariableName", Culture); }
        }

        public static string FormulaAbsoluteOperator
        {
            get { return ResourceManager.GetString("FormulaAbsoluteOperator", Culture); }
        }

        public static string FormulaAbsoluteOperatorName
        {
            get { return ResourceManager.GetString("FormulaAbsoluteOperatorName", Culture); }
        }

        public static string FormulaAdditionOperator
        {
            get { return ResourceManager.GetString("FormulaAdditionOperator", Culture); }
        }

        public static string FormulaAdditionOperatorName
        {
            get { return ResourceManager.GetString("FormulaAdditionOperatorName", Culture); }
        }

        public static string FormulaAndOperator
        {
            get { return ResourceManager.GetString("FormulaAndOperator", Culture); }
        }

        public static string FormulaAndOperatorName
        {
            get { return ResourceManager.GetString("FormulaAndOperatorName", Culture); }
        }

        public static string FormulaBitAndOperator
        {
            get { return ResourceManager.GetString("FormulaBitAndOperator", Culture); }
        }

        public static string FormulaBitAndOperatorName
        {
            get { return ResourceManager.GetString("FormulaBitAndOperatorName", Culture); }
        }

        public static string FormulaBitOrOperator
        {
            get { return ResourceManager.GetString("FormulaBitOrOperator", Culture); }
        }

        public static string FormulaBitOrOperatorName
        {
            get { return ResourceManager.GetString("FormulaBitOrOperatorName", Culture); }
        }

        public static string FormulaDivisionOperator
        {
            get { return ResourceManager.GetString("FormulaDivisionOperator", Culture); }
        }

        public static string FormulaDivisionOperatorName
        {
            get { return ResourceManager.GetString("FormulaDivisionOperatorName", Culture); }
        }

        public static string FormulaEqualOperator
        {
            get { return ResourceManager.GetString("FormulaEqualOperator", Culture); }
        }

        public static string FormulaEqualOperatorName
        {
            get { return ResourceManager.GetString("FormulaEqualOperatorName", Culture); }
        }

        public static string FormulaGreaterOperator
        {
            get { return ResourceManager.GetString("FormulaGreaterOperator", Culture); }
        }

        public static string FormulaGreaterOperatorName
        {
            get { return ResourceManager.GetString("FormulaGreaterOperatorName", Culture); }
        }

        public static string FormulaGreaterOrEqualOperator
        {
            get { return ResourceManager.GetString("FormulaGreaterOrEqualOperator", Culture); }
        }

        public static string FormulaGreaterOrEqualOperatorName
        {
            get { return ResourceManager.GetString("FormulaGreaterOrEqualOperatorName", Culture); }
        }

        public static string FormulaLessOperator
        {
            get { return ResourceManager.GetString("FormulaLessOperator", Culture); }
        }

        public static string FormulaLessOperatorName
        {
            get { return ResourceManager.GetString("FormulaLessOperatorName", Culture); }
        }

        public static string FormulaLessOrEqualOperator
        {
            get { return ResourceManager.GetString("FormulaLessOrEqualOperator", Culture); }
        }

        public static string FormulaLessOrEqualOperatorName
        {
            get { return ResourceManager.GetString("FormulaLessOrEqualOperatorName", Culture); }
        }

        public static string FormulaLfetParentheses
        {
            get { return ResourceManager.GetString("FormulaLfetParentheses", Culture); }
        }

        public static string FormulaLfetParenthesesName
        {
            get { return ResourceManager.GetString("FormulaLfetParenthesesName", Culture); }
        }

        public static string FormulaModuleOperator
        {
            get { return ResourceManager.GetString("FormulaModuleOperator", Culture); }
        }

        public static string FormulaModuleOperatorName
        {
            get { return ResourceManager.GetString("FormulaModuleOperatorName", Culture); }
        }

        public static string FormulaMultiplicationOperator
        {
            get { return ResourceManager.GetString("FormulaMultiplicationOperator", Culture); }
        }

        public static string FormulaMultiplicationOperatorName
        {
            get { return ResourceManager.GetString("FormulaMultiplicationOperatorName", Culture); }
        }

        public static string FormulaNotOperator
        {
            get { return ResourceManager.GetString("FormulaNotOperator", Culture); }
        }

        public static string FormulaNotOperatorName
        {
            get { return ResourceManager.GetString("FormulaNotOperatorName", Culture); }
        }

        public static string FormulaOrOperator
        {
            get { return ResourceManager.GetString("FormulaOrOperator", Culture); }
        }

        public static string FormulaOrOperatorName
        {
            get { return ResourceManager.GetString("FormulaOrOperatorName", Culture); }
        }

        public static string FormulaPowerOperator
        {
            get { return ResourceManager.GetString("FormulaPowerOperator", Culture); }
        }

        public static string FormulaPowerOperatorName
        {
            get { return ResourceManager.GetString("FormulaPowerOperatorName", Culture); }
        }

        public static string FormulaRightParentheses
        {
            get { return ResourceManager.GetString("FormulaRightParentheses", Culture); }
        }

        public static string FormulaRightParenthesesName
        {
            get { return ResourceManager.GetString("FormulaRightParenthesesName", Culture); }
        }

        public static string FormulaSquareOperator
        {
            get { return ResourceManager.GetString("FormulaSquareOperator", Culture); }
        }

        public static string FormulaSquareOperatorName
        {
            get { return ResourceManager.GetString("FormulaSquareOperatorName", Culture); }
        }

        public static string FormulaSquareRootOperator
        {
            get { return ResourceManager.GetString("FormulaSquareRootOperator", Culture); }
        }

        public static string FormulaSquareRootOperatorName
        {
            get { return ResourceManager.GetString("FormulaSquareRootOperatorName", Culture); }
        }

        public static string FormulaSubtractionOperator
        {
            get { return ResourceManager.GetString("FormulaSubtractionOperator", Culture); }
        }

        public static string FormulaSubtractionOperatorName
        {
            get { return ResourceManager.GetString("FormulaSubtractionOperatorName", Culture); }
        }

        public static string FormulaXorOperator
        {
            get { return ResourceManager.GetString("FormulaXorOperator", Culture); }
        }

        public static string FormulaXorOperatorName
        {
            get { return ResourceManager.GetString("FormulaXorOperatorName", Culture); }
        }

        public static string SerivceCopyDriverMeasurePointFailed
        {
            get { return ResourceManager.GetString("SerivceCopyDriverMeasurePointFailed", Culture); }
        }

        public static string ServiceAddDeviceDataError
        {
            get { return ResourceManager.GetString("ServiceAddDeviceDataError", Culture); }
        }

        public static string ServiceAddDeviceError
        {
            get { return ResourceManager.GetString("ServiceAddDeviceError", Culture); }
        }

        public static string ServiceCancel
        {
            get { return ResourceManager.GetString("ServiceCancel", Culture); }
        }

        public static string ServiceChannelCannotDevice
        {
            get { return ResourceManager.GetString("ServiceChannelCannotDevice", Culture); }
        }

        public static string ServiceConfigFileExist
        {
            get { return ResourceManager.GetString("ServiceConfigFileExist", Culture); }
        }

        public static string ServiceCopyDeviceFailed
        {
            get { return ResourceManager.GetString("ServiceCopyDeviceFailed", Culture); }
        }

        public static string ServiceCopyForwardChannelFailed
        {
            get { return ResourceManager.GetString("ServiceCopyForwardChannelFailed", Culture); }
        }

        public static string ServiceCreateProjectFailed
        {
            get { return ResourceManager.GetString("ServiceCreateProjectFailed", Culture); }
        }

        public static string ServiceDatabaseError
        {
            get { return ResourceManager.GetString("ServiceDatabaseError", Culture); }
        }

        public static string ServiceDeleteCustomizedMeasurePointFailed
        {
            get { return ResourceManager.GetString("ServiceDeleteCustomizedMeasurePointFailed", Culture); }
        }

        public static string ServiceDeleteDataFailed
        {
            get { return ResourceManager.GetString("ServiceDeleteDataFailed", Culture); }
        }

        public static string ServiceDeleteDeviceFailed
        {
            get { return ResourceManager.GetString("ServiceDeleteDeviceFailed", Culture); }
        }

        public static string ServiceDeleteProgrammableMeasurePointFailed
        {
            get { return ResourceManager.GetString("ServiceDeleteProgrammableMeasurePointFailed", Culture); }
        }

        public static string ServiceDeviceCannotCopy
        {
            get { return ResourceManager.GetString("ServiceDeviceCannotCopy", Culture); }
        }

        public static string ServiceDeviceCannotSync
        {
            get { return ResourceManager.GetString("ServiceDeviceCannotSync", Culture); }
        }

        public static string ServiceDeviceDataBufferError
        {
            get { return ResourceManager.GetString("ServiceDeviceDataBufferError", Culture); }
        }

        public static string ServiceDeviceDataInvalidData
        {
            get { return ResourceManager.GetString("ServiceDeviceDataInvalidData", Culture); }
        }

        public static string ServiceDeviceDataInvalidPointer
        {
            get { return ResourceManager.GetString("ServiceDeviceDataInvalidPointer", Culture); }
        }

        public static string ServiceDeviceDataIoError
        {
            get { return ResourceManager.GetString("ServiceDeviceDataIoError", Culture); }
        }

        public static string ServiceDeviceDataParseFailed
        {
            get { return ResourceManager.GetString("ServiceDeviceDataParseFailed", Culture); }
        }

        public static string ServiceDeviceDataReadFailed
        {
            get { return ResourceManager.GetString("ServiceDeviceDataReadFailed", Culture); }
        }

        public static string ServiceDeviceDataReplaced
        {
            get { return ResourceManager.GetString("ServiceDeviceDataReplaced", Culture); }
        }

        public static string ServiceDeviceDataStoreFailed
        {
            get { return ResourceManager.GetString("ServiceDeviceDataStoreFailed", Culture); }
        }

        public static string ServiceDeviceDataVersionError
        {
            get { return ResourceManager.GetString("ServiceDeviceDataVersionError", Culture); }
        }

        public static string ServiceDeviceModeFileMiss
        {
            get { return ResourceManager.GetString("ServiceDeviceModeFileMiss", Culture); }
        }

        public static string ServiceDriverAddFailed
        {
            get { return ResourceManager.GetString("ServiceDriverAddFailed", Culture); }
        }

        public static string ServiceDriverAnalysisFailed
        {
            get { return ResourceManager.GetString("ServiceDriverAnalysisFailed", Culture); }
        }

        public static string ServiceDriverCopyFailed
        {
            get { return ResourceManager.GetString("ServiceDriverCopyFailed", Culture); }
        }

        public static string ServiceDriverDeleteFailed
        {
            get { return ResourceManager.GetString("ServiceDriverDeleteFailed", Culture); }
        }

        public static string ServiceDriverExist
        {
            get { return ResourceManager.GetString("ServiceDriverExist", Culture); }
        }

        public static string ServiceDriverExportFailed
        {
            get { return ResourceManager.GetString("ServiceDriverExportFailed", Culture); }
        }

        public static string ServiceDriverFileInvalid
        {
            get { return ResourceManager.GetString("ServiceDriverFileInvalid", Culture); }
        }

        public static string ServiceDriverFileMiss
        {
            get { return ResourceManager.GetString("ServiceDriverFileMiss", Culture); }
        }

        public static string ServiceDriverFolderCannotRename
        {
            get { return ResourceManager.GetString("ServiceDriverFolderCannotRename", Culture); }
        }

        public static string ServiceDriverFormulaCannotCopy
        {
            get { return ResourceManager.GetString("ServiceDriverFormulaCannotCopy", Culture); }
        }

        public static string ServiceDriverGroupCopyFailed
        {
            get { return ResourceManager.GetString("ServiceDriverGroupCopyFailed", Culture); }
        }

        public static string ServiceDriverGroupOverflow
        {
            get { return ResourceManager.GetString("ServiceDriverGroupOverflow", Culture); }
        }

        public static string ServiceDriverImportFailed
        {
            get { return ResourceManager.GetString("ServiceDriverImportFailed", Culture); }
        }

        public static string ServiceDriverMeasurePointAddFailed
        {
            get { return ResourceManager.GetString("ServiceDriverMeasurePointAddFailed", Culture); }
        }

        public static string ServiceDriverMeasurePointCodeQueryFailed
        {
            get { return ResourceManager.GetString("ServiceDriverMeasurePointCodeQueryFailed", Culture); }
        }

        public static string ServiceDriverMeasurePointOverflow
        {
            get { return ResourceManager.GetString("ServiceDriverMeasurePointOverflow", Culture); }
        }

        public static string ServiceDriverMeasurePointPasteFaild
        {
            get { return ResourceManager.GetString("ServiceDriverMeasurePointPasteFaild", Culture); }
        }

        public static string ServiceDriverPasteFailed
        {
            get { return ResourceManager.GetString("ServiceDriverPasteFailed", Culture); }
        }

        public static string ServiceDriverPostionUpdateFailed
        {
            get { return ResourceManager.GetString("ServiceDriverPostionUpdateFailed", Culture); }
        }

        public static string ServiceDriverQueryFailed
        {
            get { return ResourceManager.GetString("ServiceDriverQueryFailed", Culture); }
        }

        public static string ServiceDriverRecoveryFailed
        {
            get { return ResourceManager.GetString("ServiceDriverRecoveryFailed", Culture); }
        }

        public static string ServiceDriverSaveFailed
        {
            get { return ResourceManager.GetString("ServiceDriverSaveFailed", Culture); }
        }

        public static string ServiceDriverTemplateImportFailed
        {
            get { return ResourceManager.GetString("ServiceDriverTemplateImportFailed", Culture); }
        }

        public static string ServiceDriverTemplateMiss
        {
            get { return ResourceManager.GetString("ServiceDriverTemplateMiss", Culture); }
        }

        public static string ServiceDriverTreeNodeMiss
        {
            get { return ResourceManager.GetString("ServiceDriverTreeNodeMiss", Culture); }
        }

        public static string ServiceDriverUpdateFailed
        {
            get { return ResourceManager.GetString("ServiceDriverUpdateFailed", Culture); }
        }

        public static string ServiceGroupCannotPaste
        {
            get { return ResourceManager.GetString("ServiceGroupCannotPaste", Culture); }
        }

        public static string ServiceInitializeFailed
        {
            get { return ResourceManager.GetString("ServiceInitializeFailed", Culture); }
        }

        public static string ServiceLorretorDesignerMiss
        {
            get { return ResourceManager.GetString("ServiceLorretorDesignerMiss", Culture); }
        }

        public static string ServiceMasterStationOverflow
        {
            get { return ResourceManager.GetString("ServiceMasterStationOverflow", Culture); }
        }

        public static string ServiceMeasurePointCannotPaste
        {
            get { return ResourceManager.GetString("ServiceMeasurePointCannotPaste", Culture); }
        }

        public static string ServiceMeasurePointExportFailed
        {
            get { return ResourceManager.GetString("ServiceMeasurePointExportFailed", Culture); }
        }

        public static string ServiceMeasurePointFileExist
        {
            get { return ResourceManager.GetString("ServiceMeasurePointFileExist", Culture); }
        }

        public static string ServiceMeasurePointOverflow
        {
            get { return ResourceManager.GetString("ServiceMeasurePointOverflow", Culture); }
        }

        public static string ServiceMeasurePointQueryError
        {
            get { return ResourceManager.GetString("ServiceMeasurePointQueryError", Culture); }
        }

        public static string ServiceNotImplemented
        {
            get { return ResourceManager.GetString("ServiceNotImplemented", Culture); }
        }

        public static string ServiceOk
        {
            get { return ResourceManager.GetString("ServiceOk", Culture); }
        }

        public static string ServiceOpenProjectFailed
        {
            get { return ResourceManager.GetString("ServiceOpenProjectFailed", Culture); }
        }

        public static string ServiceOptionFileInvalid
        {
            get { return ResourceManager.GetString("ServiceOptionFileInvalid", Culture); }
        }

        public static string ServiceProgrammableExportFailed
        {
            get { return ResourceManager.GetString("ServiceProgrammableExportFailed", Culture); }
        }

        public static string ServiceProgrammableFailed
        {
            get { return ResourceManager.GetString("ServiceProgrammableFailed", Culture); }
        }

        public static string ServiceProjectExist
        {
            get { return ResourceManager.GetString("ServiceProjectExist", Culture); }
        }

        public static string ServiceProjectExportFailed
        {
            get { return ResourceManager.GetString("ServiceProjectExportFailed", Culture); }
        }

        public static string ServiceProjectFileError
        {
            get { return ResourceManager.GetString("ServiceProjectFileError", Culture); }
        }

        public static string ServiceProjectFileExist
        {
            get { return ResourceManager.GetString("ServiceProjectFileExist", Culture); }
        }

        public static string ServiceProjectFileInvalid
        {
            get { return ResourceManager.GetString("ServiceProjectFileInvalid", Culture); }
        }

        public static string ServiceProjectFileMiss
        {
            get { return ResourceManager.GetString("ServiceProjectFileMiss", Culture); }
        }

        public static string ServiceProjectNotOpened
        {
            get { return ResourceManager.GetString("ServiceProjectNotOpened", Culture); }
        }

        public static string ServiceProtocolFileMiss
        {
            get { return ResourceManager.GetString("ServiceProtocolFileMiss", Culture); }
        }

        public static string ServiceQueryDeviceDataError
        {
            get { return ResourceManager.GetString("ServiceQueryDeviceDataError", Culture); }
        }

        public static string ServiceSyncDriverFailed
        {
            get { return ResourceManager.GetString("ServiceSyncDriverFailed", Culture); }
        }

        public static string ServiceSyncToDeviceFailed
        {
            get { return ResourceManager.GetString("ServiceSyncToDeviceFailed", Culture); }
        }

        public static string ServiceSyncToLocalFailed
        {
            get { return ResourceManager.GetString("ServiceSyncToLocalFailed", Culture); }
        }

        public static string ServiceUnknownError
        {
            get { return ResourceManager.GetString("ServiceUnknownError", Culture); }
        }

        public static string ServiceUpdateGroupOrderFailed
        {
            get { return ResourceManager.GetString("ServiceUpdateGroupOrderFailed", Culture); }
        }

        public static string ServiceUpdateMeasurePointOrderFailed
        {
            get { return ResourceManager.GetString("ServiceUpdateMeasurePointOrderFailed", Culture); }
        }

        public static string ValidatorAcquisitionChannelDeviceName
        {
            get { return ResourceManager.GetString("ValidatorAcquisitionChannelDeviceName", Culture); }
        }

        public static string ValidatorAcquisitionChannelDeviceNameEmpty
        {
            get { return ResourceManager.GetString("ValidatorAcquisitionChannelDeviceNameEmpty", Culture); }
        }

        public static string ValidatorAcquisitionChannelName
        {
            get { return ResourceManager.GetString("ValidatorAcquisitionChannelName", Culture); }
        }

        public static string ValidatorAcquisitionChannelNameEmpty
        {
            get { return ResourceManager.GetString("ValidatorAcquisitionChannelNameEmpty", Culture); }
        }

        public static string ValidatorAesMd5
        {
            get { return ResourceManager.GetString("ValidatorAesMd5", Culture); }
        }

        public static string ValidatorAiBand
        {
            get { return ResourceManager.GetString("ValidatorAiBand", Culture); }
        }

        public static string ValidatorApnCode
        {
            get { return ResourceManager.GetString("ValidatorApnCode", Culture); }
        }

        public static string ValidatorApnName
        {
            get { return ResourceManager.GetString("ValidatorApnName", Culture); }
        }

        public static string ValidatorApnUser
        {
            get { return ResourceManager.GetString("ValidatorApnUser", Culture); }
        }

        public static string ValidatorAuthorLength
        {
            get { return ResourceManager.GetString("ValidatorAuthorLength", Culture); }
        }

        public static string ValidatorBuildId
        {
            get { return ResourceManager.GetString("ValidatorBuildId", Culture); }
        }

        public static string ValidatorBuildType
        {
            get { return ResourceManager.GetString("ValidatorBuildType", Culture); }
        }

        public static string ValidatorByteInterval
        {
            get { return ResourceManager.GetString("ValidatorByteInterval", Culture); }
        }

        public static string ValidatorCharTimeout
        {
            get { return ResourceManager.GetString("ValidatorCharTimeout", Culture); }
        }

        public static string ValidatorClientAddress
        {
            get { return ResourceManager.GetString("ValidatorClientAddress", Culture); }
        }

        public static string ValidatorClientLimitAddress
        {
            get { return ResourceManager.GetString("ValidatorClientLimitAddress", Culture); }
        }

        public static string ValidatorClientPort
        {
            get { return ResourceManager.GetString("ValidatorClientPort", Culture); }
        }

        public static string ValidatorCollector
        {
            get { return ResourceManager.GetString("ValidatorCollector", Culture); }
        }

        public static string ValidatorCommAddressPort
        {
            get { return ResourceManager.GetString("ValidatorCommAddressPort", Culture); }
        }

        public static string ValidatorCustomizedInitValue
        {
            get { return ResourceManager.GetString("ValidatorCustomizedInitValue", Culture); }
        }

        public static string ValidatorCustomizedInitValueBcr
        {
            get { return ResourceManager.GetString("ValidatorCustomizedInitValueBcr", Culture); }
        }

        public static string ValidatorCustomizedInitValueMv
        {
            get { return ResourceManager.GetString("ValidatorCustomizedInitValueMv", Culture); }
        }

        public static string ValidatorCustomizedInitValueSps
        {
            get { return ResourceManager.GetString("ValidatorCustomizedInitValueSps", Culture); }
        }

        public static string ValidatorCustomizedName
        {
            get { return ResourceManager.GetString("ValidatorCustomizedName", Culture); }
        }

        public static string ValidatorCustomizedUnit
        {
            get { return ResourceManager.GetString("ValidatorCustomizedUnit", Culture); }
        }

        public static string ValidatorDataKeep
        {
            get { return ResourceManager.GetString("ValidatorDataKeep", Culture); }
        }

        public static string ValidatorDeviceCommPort
        {
            get { return ResourceManager.GetString("ValidatorDeviceCommPort", Culture); }
        }

        public static string ValidatorDeviceCommPort1304J
        {
            get { return ResourceManager.GetString("ValidatorDeviceCommPort1304J", Culture); }
        }

        public static string ValidatorDeviceEnergyType
        {
            get { return ResourceManager.GetString("ValidatorDeviceEnergyType", Culture); }
        }

        public static string ValidatorDevicePnCode
        {
            get { return ResourceManager.GetString("ValidatorDevicePnCode", Culture); }
        }

        public static string ValidatorDeviceSwitch
        {
            get { return ResourceManager.GetString("ValidatorDeviceSwitch", Culture); }
        }

        public static string ValidatorDialPhNum
        {
            get { return ResourceManager.GetString("ValidatorDialPhNum", Culture); }
        }

        public static string ValidatorDivisionCode
        {
            get { return ResourceManager.GetString("ValidatorDivisionCode", Culture); }
        }

        public static string ValidatorDnsZero
        {
            get { return ResourceManager.GetString("ValidatorDnsZero", Culture); }
        }

        public static string ValidatorDriverDeviceDescrible
        {
            get { return ResourceManager.GetString("ValidatorDriverDeviceDescrible", Culture); }
        }

        public static string ValidatorDriverDeviceDescribleLength
        {
            get { return ResourceManager.GetString("ValidatorDriverDeviceDescribleLength", Culture); }
        }

        public static string ValidatorDriverDeviceTypeInvalid
        {
            get { return ResourceManager.GetString("ValidatorDriverDeviceTypeInvalid", Culture); }
        }

        public static string ValidatorDriverDeviceTypeLength
        {
            get { return ResourceManager.GetString("ValidatorDriverDeviceTypeLength", Culture); }
        }

        public static string ValidatorDriverExportFilename
        {
            get { return ResourceManager.GetString("ValidatorDriverExportFilename", Culture); }
        }

        public static string ValidatorDriverNameInvalid
        {
            get { return ResourceManager.GetString("ValidatorDriverNameInvalid", Culture); }
        }

        public static string ValidatorDriverNameLength
        {
            get { return ResourceManager.GetString("ValidatorDriverNameLength", Culture); }
        }

        public static string ValidatorEqual
        {
            get { return ResourceManager.GetString("ValidatorEqual", Culture); }
        }

        public static string ValidatorEthernet
        {
            get { return ResourceManager.GetString("ValidatorEthernet", Culture); }
        }

        public static string ValidatorExclusiveBetweenError
        {
            get { return ResourceManager.GetString("ValidatorExclusiveBetweenError", Culture); }
        }

        public static string ValidatorFirstByteWait
        {
            get { return ResourceManager.GetString("ValidatorFirstByteWait", Culture); }
        }

        public static string ValidatorForwardChannelAdvance
        {
            get { return ResourceManager.GetString("ValidatorForwardChannelAdvance", Culture); }
        }

        public static string ValidatorForwardChannelCoefficient
        {
            get { return ResourceManager.GetString("ValidatorForwardChannelCoefficient", Culture); }
        }

        public static string ValidatorForwardChannelComAddress
        {
            get { return ResourceManager.GetString("ValidatorForwardChannelComAddress", Culture); }
        }

        public static string ValidatorForwardChannelCommPort
        {
            get { return ResourceManager.GetString("ValidatorForwardChannelCommPort", Culture); }
        }

        public static string ValidatorForwardChannelName
        {
            get { return ResourceManager.GetString("ValidatorForwardChannelName", Culture); }
        }

        public static string ValidatorForwardChannelNameEmpty
        {
            get { return ResourceManager.GetString("ValidatorForwardChannelNameEmpty", Culture); }
        }

        public static string ValidatorForwardChannelRange
        {
            get { return ResourceManager.GetString("ValidatorForwardChannelRange", Culture); }
        }

        public static string ValidatorForwardInterval
        {
            get { return ResourceManager.GetString("ValidatorForwardInterval", Culture); }
        }

        public static string ValidatorFrozeDay
        {
            get { return ResourceManager.GetString("ValidatorFrozeDay", Culture); }
        }

        public static string ValidatorFrozeHour
        {
            get { return ResourceManager.GetString("ValidatorFrozeHour", Culture); }
        }

        public static string ValidatorFrozenDay
        {
            get { return ResourceManager.GetString("ValidatorFrozenDay", Culture); }
        }

        public static string ValidatorFrozenHour
        {
            get { return ResourceManager.GetString("ValidatorFrozenHour", Culture); }
        }

        public static string ValidatorGateWay
        {
            get { return ResourceManager.GetString("ValidatorGateWay", Culture); }
        }

        public static string ValidatorGateWayEmpty
        {
            get { return ResourceManager.GetString("ValidatorGateWayEmpty", Culture); }
        }

        public static string ValidatorGdwDesc
        {
            get { return ResourceManager.GetString("ValidatorGdwDesc", Culture); }
        }

        public static string ValidatorHeartInterval
        {
            get { return ResourceManager.GetString("ValidatorHeartInterval", Culture); }
        }

        public static string ValidatorICMPInterval
        {
            get { return ResourceManager.GetString("ValidatorICMPInterval", Culture); }
        }

        public static string ValidatorIedName
        {
            get { return ResourceManager.GetString("ValidatorIedName", Culture); }
        }

        public static string ValidatorInclusiveBetweenError
        {
            get { return ResourceManager.GetString("ValidatorInclusiveBetweenError", Culture); }
        }

        public static string ValidatorInvalidValuesError
        {
            get { return ResourceManager.GetString("ValidatorInvalidValuesError", Culture); }
        }

        public static string ValidatorIp
        {
            get { return ResourceManager.GetString("ValidatorIp", Culture); }
        }

        public static string ValidatorIpEmpty
        {
            get { return ResourceManager.GetString("ValidatorIpEmpty", Culture); }
        }

        public static string ValidatorIpZero
        {
            get { return ResourceManager.GetString("ValidatorIpZero", Culture); }
        }

        public static string ValidatorLengthError
        {
            get { return ResourceManager.GetString("ValidatorLengthError", Culture); }
        }

        public static string ValidatorLoginPack
        {
            get { return ResourceManager.GetString("ValidatorLoginPack", Culture); }
        }

        public static string ValidatorManufacturerInvalid
        {
            get { return ResourceManager.GetString("ValidatorManufacturerInvalid", Culture); }
        }

        public static string ValidatorManufacturerLength
        {
            get { return ResourceManager.GetString("ValidatorManufacturerLength", Culture); }
        }

        public static string ValidatorMeasurePointName
        {
            get { return ResourceManager.GetString("ValidatorMeasurePointName", Culture); }
        }

        public static string ValidatorMeasurePointNameEmty
        {
            get { return ResourceManager.GetString("ValidatorMeasurePointNameEmty", Culture); }
        }

        public static string ValidatorNotEmpty
        {
            get { return ResourceManager.GetString("ValidatorNotEmpty", Culture); }
        }

        public static string ValidatorNotEqual
        {
            get { return ResourceManager.GetString("ValidatorNotEqual", Culture); }
        }

        public static string ValidatorNotNull
        {
            get { return ResourceManager.GetString("ValidatorNotNull", Culture); }
        }

        public static string ValidatorPointRemark
        {
            get { return ResourceManager.GetString("ValidatorPointRemark", Culture); }
        }

        public static string ValidatorProjectName
        {
            get { return ResourceManager.GetString("ValidatorProjectName", Culture); }
        }

        public static string ValidatorProjectNameLength
        {
            get { return ResourceManager.GetString("ValidatorProjectNameLength", Culture); }
        }

        public static string ValidatorReconnectTime
        {
            get { return ResourceManager.GetString("ValidatorReconnectTime", Culture); }
        }

        public static string ValidatorRegCode
        {
            get { return ResourceManager.GetString("ValidatorRegCode", Culture); }
        }

        public static string ValidatorRegName
        {
            get { return ResourceManager.GetString("ValidatorRegName", Culture); }
        }

        public static string ValidatorRegPwd
        {
            get { return ResourceManager.GetString("ValidatorRegPwd", Culture); }
        }

        public static string ValidatorRegRemark
        {
            get { return ResourceManager.GetString("ValidatorRegRemark", Culture); }
        }

        public static string ValidatorRegexError
        {
            get { return ResourceManager.GetString("ValidatorRegexError", Culture); }
        }

        public static string ValidatorRegionCode
        {
            get { return ResourceManager.GetString("ValidatorRegionCode", Culture); }
        }

        public static string ValidatorRemark
        {
            get { return ResourceManager.GetString("ValidatorRemark", Culture); }
        }

        public static string ValidatorRetryTime
        {
            get { return ResourceManager.GetString("ValidatorRetryTime", Culture); }
        }

        public static string ValidatorSampleCycle
        {
            get { return ResourceManager.GetString("ValidatorSampleCycle", Culture); }
        }

        public static string ValidatorSendWait
        {
            get { return ResourceManager.GetString("ValidatorSendWait", Culture); }
        }

        public static string ValidatorServicePort
        {
            get { return ResourceManager.GetString("ValidatorServicePort", Culture); }
        }

        public static string ValidatorSubMask
        {
            get { return ResourceManager.GetString("ValidatorSubMask", Culture); }
        }

        public static string ValidatorSubMaskEmpty
        {
            get { return ResourceManager.GetString("ValidatorSubMaskEmpty", Culture); }
        }

        public static string ValidatorSystemTimeCycle
        {
            get { return ResourceManager.GetString("ValidatorSystemTimeCycle", Culture); }
        }

        public static string ValidatorTerminalAddr
        {
            get { return ResourceManager.GetString("ValidatorTerminalAddr", Culture); }
        }

        public static string ValidatorTimingInterval
        {
            get { return ResourceManager.GetString("ValidatorTimingInterval", Culture); }
        }

        public static string ValidatorTimingIntervalEmpty
        {
            get { return ResourceManager.GetString("ValidatorTimingIntervalEmpty", Culture); }
        }

        public static string ValidatorToken
        {
            get { return ResourceManager.GetString("ValidatorToken", Culture); }
        }

        public static string ValidatorUnique
        {
            get { return ResourceManager.GetString("ValidatorUnique", Culture); }
        }

        public static string ValidatorVersion
        {
            get { return ResourceManager.GetString("ValidatorVersion", Culture); }
        }
    }
}
