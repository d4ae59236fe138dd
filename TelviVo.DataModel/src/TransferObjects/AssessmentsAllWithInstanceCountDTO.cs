/*
 * Wraps a collection of assessment names with instance counts. The collection starts as a HashSet,
 * and the element class does not override Equals, so two equal-valued rows both stay in it.
 */
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    public class AssessmentsAllWithInstanceCountDTO
    {
        public AssessmentsAllWithInstanceCountDTO()
        {
            AssessmentsWithCounts = new HashSet<AssessmentNameWithInstanceCountDTO>();
        }

        public virtual ICollection<AssessmentNameWithInstanceCountDTO> AssessmentsWithCounts { get; set; }
    }
}
