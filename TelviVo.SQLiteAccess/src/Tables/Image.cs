/*
 * Maps an attached image, or a document when IsDocument is set, tied to a question, a survey
 * instance and a module content. The copy constructor clones a row but swaps in a new module
 * content id and survey instance id. It keeps Id, so the clone carries the source's key value.
 */
using SQLite;

namespace TelviVo.SQLiteAccess.Tables
{
    public class Image
    {
        public int Id { get; set; }

        public bool DoSync { get; set; }

        [NotNull]
        public int UserGroupId { get; set; }

        [NotNull]
        public int CompanyId { get; set; }

        /// <summary>
        /// Both ids are kept per row: the copy constructor takes LocalSurveyInstanceId from the
        /// source image but SurveyInstanceId from its argument.
        /// </summary>
        public int LocalSurveyInstanceId { get; set; }

        public int SurveyInstanceId { get; set; }

        public int QuestionId { get; set; }

        public int SubSurveyMasterQuestionId { get; set; }

        public int ModuleContentId { get; set; }

        public string Comment { get; set; }

        public string Path { get; set; }

        public bool IsDocument { get; set; }

        public Image()
        {
        }

        public Image(Image image, int moduleContentId, int surveyInstanceId)
        {
            Id = image.Id;
            DoSync = image.DoSync;
            UserGroupId = image.UserGroupId;
            CompanyId = image.CompanyId;
            LocalSurveyInstanceId = image.LocalSurveyInstanceId;
            SurveyInstanceId = surveyInstanceId;
            QuestionId = image.QuestionId;
            SubSurveyMasterQuestionId = image.SubSurveyMasterQuestionId;
            ModuleContentId = moduleContentId;
            Comment = image.Comment;
            Path = image.Path;
            IsDocument = image.IsDocument;
        }
    }
}
