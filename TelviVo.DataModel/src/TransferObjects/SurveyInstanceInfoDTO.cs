using System;

namespace TelviVo.DataModel.TransferObjects
{
    /// <summary>
    /// What the survey manager shows of one survey instance kept on the device.
    /// </summary>
    public class SurveyInstanceInfoDTO
    {
        public string SurveyName { get; set; }
        public int SurveyId { get; set; }
        public int SurveyInstanceId { get; set; }
        public int LocalSurveyInstanceId { get; set; }
        public bool IsActive { get; set; }
        public bool IsUploaded { get; set; }
        public bool IsUploading { get; set; }
        public DateTimeOffset Modified { get; set; }
        public string LastModifiedByUserName { get; set; }
        public DateTimeOffset LastUpload { get; set; }
    }
}
