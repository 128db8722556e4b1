/*
 * Maps each requested interface type to a builder delegate and returns the builder's result, so
 * callers obtain business and service objects through Instance<T>() without naming concrete
 * classes. The static InstanceBuilders table is filled once by its field initializer and only read
 * afterwards. Most support-package entries build a new object around the DevSupportService of the
 * object returned by Singleton<SupportPackageManagementBusiness>.Instance(). The remaining entries
 * either construct a fresh service object on every call or hand back whatever the relevant
 * Singleton<>.Instance returns.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using System;
    using System.Collections.Generic;

    using GARDERA.DRALAVIA.Toolkits.Interface;

    using GARDERA.DRALAVIA.DLT645Config;

    /// <summary>
    ///     The creator of business instance.
    /// </summary>
    public static class BusinessInstanceCreator
    {
        /// <summary>
        /// Keys are matched by exact Type, so a caller must ask for the registered interface (for
        /// example ISupportPackageWave), not the concrete class. Entries built with new give a
        /// distinct object on each call: two calls to Instance&lt;ISupportPackageWave&gt;() produce
        /// two SupportPackageWave objects. The objects wrap whatever DevSupportService the
        /// management business exposes at that moment. The first entry is a method group, not a
        /// lambda, and its delegate simply forwards to
        /// Singleton&lt;SupportPackageManagementBusiness&gt;.Instance. Adding a key that is already
        /// present makes the collection initializer's Add throw while the type initializes, so
        /// every later use of this class fails.
        /// </summary>
        private static readonly Dictionary<Type, Func<object>> InstanceBuilders = new Dictionary<Type, Func<object>>
                                                                                  {
                                                                                      {
                                                                                          typeof (
                                                                                              ISupportPackageManagementBusiness),
                                                                                          Singleton<
                                                                                          SupportPackageManagementBusiness>
                                                                                          .Instance
                                                                                          },
                                                                                            {
                                                                                                typeof (
                                                                                                    IDeviceSupportPackageBusiness),
                                                                                                () => new DeviceSupportPackageBusiness(
                                                                                                    Singleton<
                                                                                                        SupportPackageManagementBusiness>
                                                                                                        .Instance().DevSupportService)
                                                                                                },
                                                                                          {
                                                                                              typeof (
                                                                                                  ISupportPackageWave),
                                                                                              () =>
                                                                                              new SupportPackageWave(
                                                                                                  Singleton
                                                                                                      <
                                                                                                          SupportPackageManagementBusiness
                                                                                                          >.Instance()
                                                                                                      .DevSupportService)
                                                                                          },
                                                                                          {
                                                                                              typeof (
                                                                                                  ISupportPackageCustomizedCharacter),
                                                                                              () =>
                                                                                              new SupportPackageCustomizedCharacter(
                                                                                                  Singleton
                                                                                                      <
                                                                                                          SupportPackageManagementBusiness
                                                                                                          >.Instance()
                                                                                                      .DevSupportService)
                                                                                          },
                                                                                          {
                                                                                              typeof (
                                                                                                  ISupportPackageLogicChart),
                                                                                              () =>
                                                                                              new SupportPackageLogicChart(
                                                                                                  Singleton
                                                                                                      <
                                                                                                          SupportPackageManagementBusiness
                                                                                                          >.Instance()
                                                                                                      .DevSupportService)
                                                                                            },
                                                                                          {
                                                                                              typeof (
                                                                                                  ISupportPackageSessionControl),
                                                                                              () =>
                                                                                              new SupportPackageSessionControl(
                                                                                                  Singleton
                                                                                                      <
                                                                                                          SupportPackageManagementBusiness
                                                                                                          >.Instance()
                                                                                                      .DevSupportService)
                                                                                          },
                                                                                                {
                                                                                              typeof (
                                                                                                  ISupportPackageUserManagement),
                                                                                              () =>
                                                                                              new SupportPackageUserManagement(
                                                                                                  Singleton
                                                                                                      <
                                                                                                          SupportPackageManagementBusiness
                                                                                                          >.Instance()
                                                                                                      .DevSupportService)
                                                                                          },
                                                                                                {
                                                                                          typeof(IRecordDataSet),
                                                                                          () =>
                                                                                          new RecordDataSet()
                                                                                      },
                                                                                                {
                                                                                                    typeof(IReportService),
                                                                                                    () => new DRALAVIA.Toolkits.Src.Service.ReportServiceImpl()
                                                                                                },
                                                                                                {
                                                                                                    typeof(IComtradeService),
                                                                                                    () => new DRALAVIA.Toolkits.Src.Service.ComtradeServiceImpl()
                                                                                                },
                                                                                                {
                                                                                                    typeof(IDlt645SupportService),
                                                                                                    () => Singleton<Dlt645SupportServiceImpl>.Instance()
                                                                                                },
                                                                                                {
                                                                                                    typeof(IAddrListService),
                                                                                                    () => new DRALAVIA.Toolkits.Src.Service.AddrListServiceImpl()
                                                                                                },
                                                                                                {
                                                                                                    typeof(IBlankIdTemplateService),
                                                                                                    () => new DRALAVIA.Toolkits.Src.Service.BlankIdTemplateServiceImpl()
                                                                                                }
                                                                                  };

        /// <summary>
        /// Creates a instance of 'T' type object.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the instance.
        /// </typeparam>
        /// <returns>
        /// The 'T' type instance.
        /// </returns>
        public static T Instance<T>() where T : class
        {
            // Looks up typeof(T), invokes its builder, then casts the object result back to T.
            // Example: Instance<IReportService>() finds the IReportService entry, runs new
            // ReportServiceImpl(), and returns it cast to IReportService. A T with no entry makes
            // the dictionary indexer throw KeyNotFoundException. A builder whose object is not a T
            // makes the cast throw InvalidCastException.
            return (T) InstanceBuilders[typeof (T)].Invoke();
        }
    }
}
