/*
 * Ties one question to a report with the sort position OrderBy and audit stamps;
 * IncludeAdditionalQuestions is a flag this class only stores.
 */
using TelviVo.DataModel.Entities;
using System;

namespace TelviVo.DataModel.TransferObjects {
    public class ReportDisplayQuestionDTO {

        public int ReportDisplayQuestionId { get; set; }
        public int ReportId { get; set; }
        public int QuestionId { get; set; }
        public int OrderBy { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public bool IncludeAdditionalQuestions { get; set; }
    }
}
