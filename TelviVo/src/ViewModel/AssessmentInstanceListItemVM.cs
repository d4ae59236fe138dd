/*
 * Plain holder for one assessment instance row: an activity flag, the last editor's name, the
 * modified date as text, the master assessment id and the transfer object.
 */
using TelviVo.DataModel.MobileEntities;

namespace TelviVo.ViewModel
{
    public class AssessmentInstanceListItemVM
    {
        public bool IsActive { get; set; }
        public string LastModifiedByUserName { get; set; }
        public string LastModifiedDate { get; set; }
        public int MasterAssessmentId { get; set; }
        public AssessmentInstancesByPageMobileDTO AssessmentInstanceInfo { get; set; }
    }
}
