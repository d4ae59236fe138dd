/*
 * Wraps survey id and name items under one member named value.
 */
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    public class ModifiedMasterSurveyData
    {
        public List<MobileSurveyDisplayDTO> value { get; set; }
    }
}
