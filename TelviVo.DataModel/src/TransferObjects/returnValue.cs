/*
 * Wraps a list of assessment instance content records; value stays null until set.
 */
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects {
    public class returnValue {
        public List<AssessmentInstanceContentDTO> value { get; set; }
    }
}
