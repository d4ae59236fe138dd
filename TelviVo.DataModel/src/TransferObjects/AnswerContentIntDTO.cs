/*
 * Carries one integer answer value and keeps it in a private nullable property. Value reads 0 when
 * nothing was assigned, and HasValue, hidden from JSON, tells whether anything was.
 */
using Newtonsoft.Json;

namespace TelviVo.DataModel.TransferObjects
{
    public class AnswerContentIntDTO
    {
        public int AnswerContentIntId { get; set; }
        public int AnswerContentId { get; set; }

        /// <summary>
        /// Example: assigning 0 gives the same Value as leaving it unset, but HasValue turns true.
        /// </summary>
        public int Value
        {
            get
            {
                if (NewValue.HasValue)
                {
                    return NewValue.Value;
                }
                return 0;
            }
            set
            {
                this.NewValue = value;
            }
        }

        [JsonIgnore]
        public bool HasValue
        {
            get
            {
                return this.NewValue.HasValue;
            }
        }

        [JsonIgnore]
        private int? NewValue { get; set; }
    }
}
