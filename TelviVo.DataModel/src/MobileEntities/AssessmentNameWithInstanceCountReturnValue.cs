/*
 * Wraps a list of assessment-name-with-count DTOs under a property named value.
 */
using TelviVo.DataModel.TransferObjects;
using System.Collections.Generic;

namespace TelviVo.DataModel.MobileEntities {
    public class AssessmentNameWithInstanceCountReturnValue {
        public List<AssessmentNameWithInstanceCountDTO> value { get; set; }
    }
}
