namespace TelviVo.DataModel.TransferObjects
{
    /// <summary>
    /// One value of a value list.
    /// </summary>
    public class ValueListValueDTO
    {
        public int ValueListValueId { get; set; }
        public string Value { get; set; }
        public int OrderBy { get; set; }
    }
}
