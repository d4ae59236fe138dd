/*
 * Holds a named score against a possible score and derives a rounded percentage and a display
 * label from the two.
 */
using System;

namespace TelviVo.DataModel.TransferObjects
{
    public class ConditionCalculationHash
    {
        public string Name { get; set; }
        public decimal Score { get; set; }
        public decimal PossibleScore { get; set; }
        public bool HasQuestions { get; set; }

        public int Percent
        {
            get
            {
                // Example: Score 7 with PossibleScore 9 gives 700/9 = 77.78, which rounds to 78,
                // and a zero PossibleScore returns 0 instead of dividing. Math.Round on a decimal
                // rounds halves to even, so 62.5 becomes 62.
                return PossibleScore != decimal.Zero ? (int)Math.Round(Score * 100 / PossibleScore) : 0;
            }
        }

        public string DisplayValue
        {
            get
            {
                // With no possible score, the name is hidden: the label is "Unknown" when
                // HasQuestions is true and empty otherwise.
                if (PossibleScore == decimal.Zero) // Some surveys don't have questions so nothing can be scored.
                {
                    return HasQuestions ? "Unknown" : string.Empty;
                }
                return this.Name;
            }
        }

        private decimal DisplayPercent
        {
            get
            {
                return PossibleScore == decimal.Zero ? 0 : (int)Math.Round(Score * 100 / PossibleScore);
            }
        }
    }
}
