/*
 * Gives each class type T one shared instance, created by a static field initializer and returned
 * by Instance.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    ///     该类提供管理配置中的数据的实例单位
    /// </summary>
    internal sealed class Singleton<T> where T : class, new()
    {
        private Singleton()
        {
        }

        //静态的读写数据的实例对象
        private static readonly T SingleInstance = new T();

        public static T Instance()
        {
            return SingleInstance;
        }
    }
}
