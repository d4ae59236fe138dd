/*
 * Id and name with an optional master id and a non-nullable date.
 */
using System;

namespace TelviVo.DataModel.TransferObjects
{
    public class IdNameMasterDateDTO : IdNameDTO
    {
        public int? MasterId { get; set; }
        public DateTimeOffset Date { get; set; } 
    }
}
