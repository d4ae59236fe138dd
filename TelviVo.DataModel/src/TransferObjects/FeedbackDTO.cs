/*
 * Carries a feedback message as sender, subject and body strings.
 */
namespace TelviVo.DataModel.TransferObjects
{
    public class FeedbackDTO
    {
        public string From { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
    }
}
