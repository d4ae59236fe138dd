/*
 * Plain holder for one survey instance row's data, with no behaviour; the modified date is kept as
 * a preformatted string.
 */
using TelviVo.DataModel.MobileEntities;
using System;

namespace TelviVo.ViewModel
{
    public class SurveyInstanceListItemVM
    {

        public Boolean IsActive { get; set; }

        public String LastModifiedByUserName { get; set; }

        public String LastModifiedDate { get; set; }

        public int MasterSurveyId { get; set; }

        public SurveyInstancesByPageMobileDTO SurveyInstanceInfo { get; set; }

    }
}
