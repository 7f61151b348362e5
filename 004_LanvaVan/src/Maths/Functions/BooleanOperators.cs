/*
 * Evaluates any of the sixteen two-input Boolean functions, selected by an Operator value, and
 * finds the operator that gives the negated result. Each enum value is that function's four-row
 * truth table packed into bits. GetValue switches on the value, and GetInverseOperator only has to
 * flip those bits.
 */
namespace LanvaVan.Maths.Functions
{
    public class BooleanOperators
    {
        /// <summary>
        /// Bit 0 holds the result for x true and y true, bit 1 for x true and y false, bit 2 for x
        /// false and y true, and bit 3 for both false. For example, Xor = 0x6 sets bits 1 and 2.
        /// </summary>
        public enum Operator
        {
            False = 0x0,
            And = 0x1,
            Exclusive = 0x2,
            X = 0x3,
            ConverseExclusive = 0x4,
            Y = 0x5,
            Xor = 0x6,
            Or = 0x7,
            Nor = 0x8,
            Nxor = 0x9,
            NotY = 0xA,
            ConverseImplication = 0xB,
            NotX = 0xC,
            Implication = 0xD,
            Nand = 0xE,
            True = 0xF
        }

        public static bool GetValue(bool x, bool y, Operator booleanOperator)
        {
            switch (booleanOperator)
            {
                case Operator.False:
                    return false;

                case Operator.And:
                    return x && y;

                case Operator.Exclusive:
                    return x && !y;

                case Operator.X:
                    return x;

                case Operator.ConverseExclusive:
                    return !x && y;

                case Operator.Y:
                    return y;

                case Operator.Xor:
                    return x ^ y;

                case Operator.Or:
                    return x || y;

                case Operator.Nor:
                    return !(x || y);

                case Operator.Nxor:
                    return x == y;

                case Operator.NotY:
                    return !y;

                case Operator.ConverseImplication:
                    return x || !y;

                case Operator.NotX:
                    return !x;

                case Operator.Implication:
                    return !x || y;

                case Operator.Nand:
                    return !(x && y);

                case Operator.True:
                    return true;

                // Reached only by a value cast from an int outside 0 to 15.
                default:
                    throw new System.Exception("Unknown operator");
            }
        }

        public static Operator GetInverseOperator(Operator booleanOperator)
        {
            // Masks the complement to four bits, which flips every row of the truth table: And 0x1
            // gives 0xE, which is Nand.
            return (Operator)((int)Operator.True & ~(int)booleanOperator);
        }
    }
}
