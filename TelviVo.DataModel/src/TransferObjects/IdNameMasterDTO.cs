/*
 * Adds an optional master id to the id and name pair.
 */
namespace TelviVo.DataModel.TransferObjects
{
    public class IdNameMasterDTO : IdNameDTO
    {
        public int? MasterId { get; set; }
    }
}
