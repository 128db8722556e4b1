/*
 * Returns a service by the simple type name of T: IAppInfoService gives a new AppInfoServiceImpl;
 * any other name, and every call to the two-parameter overload, gives null.
 */
namespace IxvaRix.Base.Bll
{   	
	/// <summary>
	/// 服务管理
	/// </summary>
	public class BaseServiceManagement
    {
		public static T GetServiceCase<T>() where T:class
        {			
			// The match uses Name, not FullName, so the namespace is ignored.
			var type = typeof(T).Name;
			switch (type) {
				case ("IAppInfoService"):						
					return new AppInfoServiceImpl() as T;				
				default:
					return null;
			}
        }
		
		public static T GetServiceCase<T, TD>() where T:class
        {			
			var type = typeof(T).Name;
			switch (type) {
				default:
					return null;
			}
        }
    }
}
