/*
 * Wraps a list of integers under a property named value.
 */
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    public class DeletedSurveyInstanceReturn
    {
        public List<int> value { get; set; }
    }
}
