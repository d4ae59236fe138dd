/*
 * Wraps a list of integers under one member named value.
 */
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    public class MasterSurveyData
    {
        public List<int> value { get; set; }
    }
}
