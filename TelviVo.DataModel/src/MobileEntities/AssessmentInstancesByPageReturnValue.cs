/*
 * Wraps a list of assessment instance DTOs under a property named value.
 */
using TelviVo.DataModel.TransferObjects;
using System.Collections.Generic;

namespace TelviVo.DataModel.MobileEntities {
    public class AssessmentInstancesByPageReturnValue {
        public List<AssessmentInstanceDTO> value { get; set; }
    }
}
