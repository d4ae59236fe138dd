/*
 * Sends feedback along with app version and build numbers, and uploads feedback through a separate
 * call.
 */
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.DataAccess.Interfaces
{
    public interface IFeedbackRepository
    {
        bool SendFeedback(FeedbackDTO feedback, string appVersionNumber, string appBuildNumber);

        void UploadFeedback();
    }
}
