/*
 * Wraps a list of global setting DTOs under one member named value.
 */
using System.Collections.Generic;
using TelviVo.DataModel.Entities;

namespace TelviVo.DataModel.TransferObjects
{
    public class GlobalSettingReturn
    {
        public List<GlobalSettingDTO> value { get; set; }
    }
}
