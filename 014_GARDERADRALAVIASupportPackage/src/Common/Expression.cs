using Microsoft.Scripting.Hosting;
using System;
using IronPython.Hosting;

namespace GARDERA.DRALAVIA.SupportPackage.Src.Common
{
    /// <summary>
    /// Holds one shared Python engine; Initialization must run before Get or GetExecString.
    /// </summary>
    class Expression
    {
        private static ScriptEngine engine;
        private static ScriptScope scope;

        private static ScriptScope _sysScope;
        public static void Initialization()
        {
            engine = Python.CreateEngine();
            // Expressions run in the math module's scope, so math functions are available by bare
            // name.
            scope = Python.ImportModule(engine, "math");
            _sysScope = Python.ImportModule(engine, "sys");
        }
        public static bool Get<T>(string str, ref T val)
        {
            try
            {
                // Serialises expression evaluation on the shared engine. Any failure, including a
                // result that cannot convert to T, returns false and leaves val unchanged.
                lock (engine)
                {
                    ScriptSource source = engine.CreateScriptSourceFromString(str);

                    val = source.Execute<T>(scope);
                    return true;
                }

            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 执行外部脚本
        /// </summary>
        /// <param name="str"></param>
        /// <param name="arguments"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public static bool GetExecString(string str, string[] arguments, ref string val)
        {
            // The script gets its arguments through sys.argv and must set a variable named ret in
            // the sys scope; this call takes the lock used by Get.
            try
            {
                lock (engine)
                {
                    ScriptSource source = engine.CreateScriptSourceFromString(str);
                    Python.GetSysModule(engine).SetVariable("argv", arguments);
                    source.Execute(_sysScope);
                    val = _sysScope.GetVariable("ret");
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
