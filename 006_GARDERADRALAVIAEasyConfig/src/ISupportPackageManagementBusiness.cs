/*
 * Declares package management. Callers can list the device models, protocols, protocol versions
 * and options that packages support, and install or uninstall packages by path. They can map
 * package ids and paths in both directions, and load a package for a model, protocol type and
 * version. They can add or remove package references, with an event for reference state changes.
 */
using System;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public interface ISupportPackageManagementBusiness
    {
        event EventHandler<PackageReferenceStateChangedEventArgs> PackageReferenceStateChanged;

        List<string> GetSupportDeviceModels();

        List<string> GetSupportProtocols(string model);

        List<string> GetSupportProtocolVersions(string model);

        List<SupportPackage.Interface.OptionSeg> GetSupportOptions(string model);

        IDictionary<string, string> QueryDevDefaultOptionsInfo(string model);

        SerialNumberRegInfo QuerySerialNumberRegInfo(string model, string protocolType, string protocolVersion);

        string QuerySupportRealtimeInfo(DeviceModelInfo model);

        string QueryPackageIdByPath(string packagePath);

        string QueryPackagePathById(string packageId);

        void InstallPackage(string packagePath);

        void UninstallPackage(string packagePath);

        string LoadCompatibleSupportPackage(string model, string protocolType, string protocolVersion);

        string LoadSupportPackage(string model, string protocolType, string protocolVersion);

        /// <summary>
        /// Turns an option name-value dictionary into a list of command strings for the model.
        /// </summary>
        IList<string> GetSwitchOptionCommand(string model, IDictionary<string, string> options);

        /// <summary>
        /// Unlike the other members, which take only strings or model info, this one also needs an
        /// IRegisterAccessor.
        /// </summary>
        void InitConnectedDeviceOptions(string model, string packageId, IRegisterAccessor registerAccessor, DeviceModelInfo modelInfo);

        void AddPackageReference(string packageId);

        void RemovePackageReference(string packageId);
    }
}
