/*
 * Wraps a list of survey permission DTOs under a property named value.
 */
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    public class Data
    {
        public List<SurveyPermissionDTO> value { get; set; }
    }
}
