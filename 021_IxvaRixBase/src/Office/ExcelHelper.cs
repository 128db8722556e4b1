/*
 * Declares a serializable, empty helper class with only a parameterless constructor.
 */
namespace IxvaRix.Base.Office
{
    [System.Serializable]
    public class ExcelHelper
    {
        public ExcelHelper()
        {
        }
    }
}
