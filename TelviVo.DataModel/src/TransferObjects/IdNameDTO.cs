/*
 * Minimal id and name pair; three other DTOs extend it.
 */
namespace TelviVo.DataModel.TransferObjects
{
    public class IdNameDTO
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
