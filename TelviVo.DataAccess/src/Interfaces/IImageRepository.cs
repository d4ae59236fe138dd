/*
 * Adds local images or documents for a survey question, either from a path or from a stream. It
 * also edits image comments, uploads the images of a survey instance, and updates them after that
 * instance is saved.
 */
using System.IO;
using TALVIRASQLite = TelviVo.SQLiteAccess;

namespace TelviVo.DataAccess.Interfaces
{
    public interface IImageRepository
    {
        /// <summary>
        /// Each image is keyed by a server and a local survey instance id, a question id, an
        /// optional sub-survey master question id and a module content id.
        /// </summary>
        int AddLocalImage(int surveyInstanceId, int localSurveyInstanceId, int questionId, int? subSurveyMasterQuestionId, int moduleContentId, string path, bool isDocument = false);
        /// <summary>
        /// The stream variant can delete the previous image and take an explicit file name; by
        /// default it keeps the previous image and passes a null name.
        /// </summary>
        int SaveImageFromStream(int surveyInstanceId, int localSurveyInstanceId, int questionId, int? subSurveyMasterQuestionId, int moduleContentId, Stream stream, bool deletePreviousImage = false, bool isDocument = false, string filename = null);
        void UpdateImageComment(int imageId, string comment);
        void UploadImagesForSurveyInstance(int localSurveyInstanceId, TALVIRASQLite.Tables.SurveyInstance surveyInstance = null);
        void UpdateImagesAfterSavingSurveyInstance(int localSurveyInstanceId, int surveyInstanceId, int moduleContentId);
    }
}
