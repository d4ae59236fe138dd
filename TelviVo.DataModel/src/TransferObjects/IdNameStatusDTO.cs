/*
 * Id and name plus a status text, a nullable last-taken date and last-taken-by text.
 */
using System;

namespace TelviVo.DataModel.TransferObjects
{
    public class IdNameStatusDTO : IdNameDTO
    {
        public string Status { get; set; }
        public DateTimeOffset? LastTakenDate { get; set; } 
        public string LastTakenBy { get; set; }
    }
}
