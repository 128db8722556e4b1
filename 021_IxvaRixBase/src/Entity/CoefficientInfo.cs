/*
 * Applies a linear scaling to unsigned values: multiply, then integer-divide, then add a signed
 * offset, with a negative offset clamped so the result never drops below 0. The default (1, 1, 0)
 * leaves values unchanged.
 */
namespace IxvaRix.Base.Entity 
{
    [System.Serializable]
    public class CoefficientInfo
    {
        public CoefficientInfo() : this(1, 1, 0)
        {
        }

        public CoefficientInfo(ulong multiply, ulong divide, long add)
        {
            MultiplyCoefficient = multiply;
            DivideCoefficient = divide;
            AddCoefficient = add;
        }

        // multiply
        public ulong MultiplyCoefficient { get; set; }

        // divide
        public ulong DivideCoefficient { get; set; }

        // add
        public long AddCoefficient { get; set; }

        public ulong FormatValue(ulong value)
        {
            if (AddCoefficient >= 0)
            {
                return value * MultiplyCoefficient / DivideCoefficient + System.Convert.ToUInt64(AddCoefficient);
            }

            // With multiply 3, divide 2 and add -5, the value 10 scales to 15 and gives 10, while
            // 3 scales to 4 and gives 0.
            ulong scaled = value * MultiplyCoefficient / DivideCoefficient;
            ulong subtract = System.Convert.ToUInt64(-AddCoefficient);
            return scaled >= subtract ? scaled - subtract : 0;
        }
    }
}
