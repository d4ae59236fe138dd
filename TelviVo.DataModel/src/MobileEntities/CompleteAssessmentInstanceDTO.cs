/*
 * Carries options for completing an assessment instance: PDF and XLS email flags, subject,
 * recipients string, and score and image flags.
 */
namespace TelviVo.DataModel.MobileEntities {
    public class CompleteAssessmentInstanceDTO {
        public bool EmailPDF { get; set; }
        public bool EmailXLS { get; set; }
        public string Subject { get; set; }
        public string Recipients { get; set; }
        public bool Scores { get; set; }
        public bool Images { get; set; }
    }
}
