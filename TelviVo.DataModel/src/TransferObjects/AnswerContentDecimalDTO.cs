/*
 * Carries one decimal answer value and keeps it in a private nullable property, so that an unset
 * value can be told apart from zero. HasValue is hidden from JSON.
 */
using Newtonsoft.Json;
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.DataModel.TransferObjects
{
    public class AnswerContentDecimalDTO
    {
        public int AnswerContentDecimalId { get; set; }
        public int AnswerContentId { get; set; }
        /// <summary>
        /// Example: a new object reads 0 with HasValue false, and after Value = 0 it still reads 0
        /// but HasValue is true. When Newtonsoft.Json deserializes an object, HasValue becomes true
        /// only if the JSON contains Value.
        /// </summary>
        public decimal Value
        {
            get
            {
                if (NewValue.HasValue)
                {
                    return NewValue.Value;
                }
                return decimal.Zero;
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
        private decimal? NewValue { get; set; }
    }
}
