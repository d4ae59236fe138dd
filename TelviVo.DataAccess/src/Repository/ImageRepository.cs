/*
 * Stores image and document files captured for survey answers as local Image rows marked DoSync,
 * then uploads them to the company server and writes the returned document ids into the survey
 * instance's JSON answer data. SaveImageFromStream writes the stream to disk through the platform
 * IImageUtilities service and records the path with AddLocalImage, optionally first clearing the
 * question's earlier answer documents and pending images. UploadImagesForSurveyInstance locks the
 * survey instance row with IsUploading, fetches the device position into a field, and hands each
 * pending image to UploadImageToServerAndroid. That method reads the position field for its
 * headers, so it depends on the field being set first. UpdateImagesAfterSavingSurveyInstance
 * rewrites the image rows of a local survey instance with server-side ids.
 */
using System;
using System.IO;
using System.Net.Http;
using PCLStorage;
using Xamarin.Forms;
using Xamarin.Essentials;
using TelviVo.DataModel.Enum;
using TelviVo.SQLiteAccess.Tables;
using TelviVo.DataModel.TransferObjects;
using TelviVo.DataModel.Entities;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataAccess.Properties;
using TelviVo.DataAccess.Model;
using TelviVo.DataAccess.Extensions;

using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Image = TelviVo.SQLiteAccess.Tables.Image;
using SurveyInstance = TelviVo.SQLiteAccess.Tables.SurveyInstance;

namespace TelviVo.DataAccess.Repository
{
    public class ImageRepository : Repository<UserGroup>, IImageRepository
    {
        #region Properties

        // Image Path
        public static string ImagePath { get; set; }
        /// <summary>
        /// File handle opened by the latest UploadImageToServerAndroid call; each image in an
        /// upload run overwrites it.
        /// </summary>
        private IFile MyFile { get; set; }
        /// <summary>
        /// Device position fetched once at the start of UploadImagesForSurveyInstance; every image
        /// uploaded in that run is sent with the same latitude and longitude.
        /// </summary>
        private Position position { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// New rows start with DoSync true, which is what UploadImagesForSurveyInstance and
        /// DeletePreviousImage select on. A null sub-survey question id is stored as 0, and the
        /// upload treats 0 as having no sub question. The session's UserGroupId must have a value,
        /// since .Value throws InvalidOperationException when it is null.
        /// </summary>
        public int AddLocalImage(int surveyInstanceId, int localSurveyInstanceId, int questionId, int? subSurveyMasterQuestionId, int moduleContentId, string path, bool isDocument = false)
        {
            var image = new Image
            {
                DoSync = true,
                UserGroupId = SqlUoW.Sessions.UserGroupId.Value,
                CompanyId = SqlUoW.Sessions.CompanyId,
                SurveyInstanceId = surveyInstanceId,
                QuestionId = questionId,
                SubSurveyMasterQuestionId = subSurveyMasterQuestionId.HasValue ? subSurveyMasterQuestionId.Value : 0,
                ModuleContentId = moduleContentId,
                Path = path,
                IsDocument = isDocument,
                LocalSurveyInstanceId = localSurveyInstanceId
            };

            return SqlUoW.Images.Add(image);
        }

        /// <summary>
        /// An unknown id is ignored. The comment is sent as the DocumentSummary header when the
        /// image is uploaded, so only a change made before the upload reaches the server.
        /// </summary>
        public void UpdateImageComment(int imageId, string comment)
        {
            var image = SqlUoW.Images.GetById<Image>(imageId);
            if (image != null)
            {
                image.Comment = comment;
                SqlUoW.Images.Update(image);
            }
        }

        /// <summary>
        /// The previous image is removed before the new file is written, so the question ends up
        /// with only the new pending image. The returned path is stored unchanged and opened again
        /// through PCLStorage at upload time.
        /// </summary>
        public int SaveImageFromStream(int surveyInstanceId, int localSurveyInstanceId, int questionId, int? subSurveyMasterQuestionId, int moduleContentId, Stream stream, bool deletePreviousImage = false, bool isDocument = false, string filename = null)
        {
            if (deletePreviousImage)
            {
                DeletePreviousImage(localSurveyInstanceId, questionId);
            }

            var path = DependencyService.Get<IImageUtilities>().SavePictureToDisk(stream, true, filename);
            return AddLocalImage(surveyInstanceId, localSurveyInstanceId, questionId, subSurveyMasterQuestionId, moduleContentId, path, isDocument);
        }

        /// <summary>
        /// Acts only when the local survey instance exists. It empties the document list of the
        /// first answer with this master question in the JSON, then deletes pending image rows for
        /// the question. Rows already uploaded (DoSync false) are kept.
        /// </summary>
        private void DeletePreviousImage(int localSurveyInstanceId, int questionId)
        {
            var surveyInstance = SqlUoW.SurveyInstances.GetById<SurveyInstance>(localSurveyInstanceId);
            if (surveyInstance != null)
            {
                var answers = JsonConvert.DeserializeObject<SurveyInstanceHydrateDTO>(surveyInstance.Data);
                var answerMastertQuestion = answers.AnswerContents.FirstOrDefault(x => x.MasterQuestionId == questionId);
                if (answerMastertQuestion != null)
                {
                    answerMastertQuestion.AnswerContentDocuments.Clear();
                    surveyInstance.Data = JsonConvert.SerializeObject(answers);
                    SqlUoW.SurveyInstances.Update(surveyInstance);
                }
                var images = SqlUoW.Images.GetByLocalSurveyInstanceId(localSurveyInstanceId).Where(x => x.DoSync && x.QuestionId == questionId).ToList();

                foreach (var image in images)
                {
                    SqlUoW.Images.Delete<Image>(image.Id);
                }
            }
        }

        /// <summary>
        /// A caller that already holds the survey instance can pass it to skip the lookup. The
        /// method returns without changes when the instance is missing, has no pending images, or
        /// is already uploading.
        /// </summary>
        public void UploadImagesForSurveyInstance(int localSurveyInstanceId, SurveyInstance surveyInstance = null)
        {
            var images = SqlUoW.Images.GetByLocalSurveyInstanceId(localSurveyInstanceId).Where(x => x.DoSync).ToList();
            if (surveyInstance == null)
            {
                surveyInstance = SqlUoW.SurveyInstances.GetById<SurveyInstance>(localSurveyInstanceId);
            }

            if (surveyInstance == null || !images.Any() || surveyInstance.IsUploading)
            {
                return;
            }

            // The flag is persisted before any upload starts, so a second call made during this
            // run returns at the check above.
            surveyInstance.IsUploading = true;
            SqlUoW.SurveyInstances.Update(surveyInstance);

            var surveyInstanceDTO = JsonConvert.DeserializeObject<SurveyInstanceHydrateDTO>(surveyInstance.Data);
            try
            {
                var surveyDTO = JsonConvert.DeserializeObject<SurveyDTO>(SqlUoW.Surveys.GetBySurveyId(surveyInstanceDTO.SurveyId).Data);
                GetAllQuestions(surveyDTO.QuestionGroups);

                // Must be set before the loop, because UploadImageToServerAndroid reads this field
                // for the location headers.
                position = UoW.Admins.GetCurrentPositionAsync();

                // Newest images go first. Each upload blocks on .Result, so images are sent one at
                // a time.
                foreach (var image in images.OrderByDescending(x => x.Id))
                {
                    // A result of 0 means offline, file not found, request failed or an
                    // unsuccessful status. Such images keep DoSync true and are tried again on a
                    // later call.
                    var documentId = UploadImageToServerAndroid(image).Result;
                    if (documentId > 0)
                    {
                        // When the image has a sub-survey question id above 0, both ids must
                        // match. When it is 0, the first answer with the master question matches
                        // whatever its sub id. Example: an image with QuestionId 7 and sub id 0
                        // matches the first answer whose MasterQuestionId is 7.
                        var answerMastertQuestion = surveyInstanceDTO.AnswerContents.FirstOrDefault(x => x.MasterQuestionId == image.QuestionId
                        && (image.SubSurveyMasterQuestionId > 0 ? x.SubSurveyMasterQuestionId == image.SubSurveyMasterQuestionId : true));

                        if (answerMastertQuestion == null)
                        {
                            // A sub id of 0 is turned back into null here, reversing the mapping
                            // from null to 0 in AddLocalImage.
                            answerMastertQuestion = new AnswerContentDTO
                            {
                                SurveyInstanceId = surveyInstanceDTO.SurveyInstanceId,
                                MasterQuestionId = image.QuestionId,
                                SubSurveyMasterQuestionId = image.SubSurveyMasterQuestionId == 0 ?
                                (int?)null :
                                image.SubSurveyMasterQuestionId
                            };
                            answerMastertQuestion.AnswerContentDocuments = new List<AnswerContentDocumentDTO>();
                            surveyInstanceDTO.AnswerContents.Add(answerMastertQuestion);
                        }

                        // An entry whose Value still holds the local image id and whose
                        // AnswerContentId is 0 is updated in place rather than duplicated.
                        // Example: local image 12 uploaded as document 845 turns {Value 12,
                        // AnswerContentId 0} into {Value 845, AnswerContentId of the answer}.
                        // Without such an entry, a new one is appended.
                        var contentDocument = answerMastertQuestion.AnswerContentDocuments.FirstOrDefault(x => x.Value == image.Id && x.AnswerContentId == 0);
                        if (contentDocument != null)
                        {
                            contentDocument.AnswerContentId = answerMastertQuestion.AnswerContentId;
                            contentDocument.Value = documentId;
                        }
                        else
                        {
                            contentDocument = new AnswerContentDocumentDTO
                            {
                                AnswerContentId = answerMastertQuestion.AnswerContentId,
                                Value = documentId
                            };
                            answerMastertQuestion.AnswerContentDocuments.Add(contentDocument);
                        }
                        // Clearing DoSync stops the image from being uploaded again and from being
                        // deleted by DeletePreviousImage.
                        image.DoSync = false;
                        SqlUoW.Images.Update(image);

                        // Delete sensitive information
                        if (image.IsDocument)
                        {
                            // Only document files are removed from disk, after the row is marked
                            // as synced. The row and its path stay.
                            DependencyService.Get<IImageUtilities>().DeleteImage(image.Path);
                        }
                    }
                }
            }
            finally
            {
                // The JSON is written back once, after the loop, so document ids from this run are
                // only persisted here, also when an upload in the loop throws.
                surveyInstance.Data = JsonConvert.SerializeObject(surveyInstanceDTO);

                // Releases the lock taken before the loop, so later calls can upload again.
                surveyInstance.IsUploading = false;
                SqlUoW.SurveyInstances.Update(surveyInstance);
            }
        }

        /// <summary>
        /// Flattens question groups four levels deep, L0 to L3, depth-first, with each group's own
        /// questions before those of its children. Groups nested below level 3 are not read. Each
        /// Questions and QuestionGroupChildren list must be non-null, or a NullReferenceException
        /// is thrown.
        /// </summary>
        private List<QuestionDTO> GetAllQuestions(List<QuestionGroupL0DTO> groups)
        {
            var questions = new List<QuestionDTO>();

            foreach (var level0Group in groups)
            {
                questions.AddRange(level0Group.Questions);

                foreach (var level1Group in level0Group.QuestionGroupChildren)
                {
                    questions.AddRange(level1Group.Questions);
                    foreach (var level2Group in level1Group.QuestionGroupChildren)
                    {
                        questions.AddRange(level2Group.Questions);
                        foreach (var level3Group in level2Group.QuestionGroupChildren)
                        {
                            questions.AddRange(level3Group.Questions);
                        }
                    }
                }
            }

            return questions;
        }

        /// <summary>
        /// Each image row of the local instance is passed to an Image constructor together with the
        /// server survey instance id and module content id. The results are written in one
        /// UpdateImages call, and nothing is written when there are none.
        /// </summary>
        public void UpdateImagesAfterSavingSurveyInstance(int localSurveyInstanceId, int surveyInstanceId, int moduleContentId)
        {
            var images = SqlUoW.Images.GetByLocalSurveyInstanceId(localSurveyInstanceId).Select(x => new Image(x, moduleContentId, surveyInstanceId)).ToList();
            if (images.Count > 0)
            {
                SqlUoW.Images.UpdateImages(images);
            }
        }

        /// <summary>
        /// Returns 0 in every failure case, otherwise the server's document id. Only PostAsync is
        /// awaited. The file lookup, stream opening and response reading block on .Result, and the
        /// caller blocks on the task as well.
        /// </summary>
        private async Task<int> UploadImageToServerAndroid(Image image)
        {
            var documentId = 0;
            if (!UoW.Admins.ConnectedToNetwork())
            {
                return documentId;
            }

            MyFile = PCLStorage.FileSystem.Current.GetFileFromPathAsync(image.Path).Result;
            if (MyFile == null)
            {
                return documentId;
            }

            // Documents keep rotation 0. For photos, the rotation read from the file is applied
            // before upload.
            var rotation = 0;
            if (!image.IsDocument)
            {
                rotation = DependencyService.Get<IImageUtilities>().GetImageRotation(image.Path);
            }

            var imageStream = MyFile.OpenAsync(PCLStorage.FileAccess.Read).Result;

            // Paths containing "Signature" skip rotation and get a buffer the size of the stream,
            // which the block below fills with the raw file bytes.
            var imageBytes =
                image.Path.Contains("Signature") ? new byte[imageStream.Length] : DependencyService.Get<IImageUtilities>().RotateImage(imageStream, rotation);

            if (image.Path.Contains("Signature"))
            {
                imageBytes = new byte[imageStream.Length];
                // A single Read call fills the buffer sized to the stream length.
                imageStream.Read(imageBytes, 0, (int)imageStream.Length);
            }

            // Compress Image only if not Document
            if (!image.IsDocument)
            {
                // If compression fails, the error is logged and the uncompressed bytes are
                // uploaded.
                try
                {
                    imageBytes = DependencyService.Get<IImageUtilities>().CompressImage(imageBytes);
                }
                catch (Exception ex)
                {
                    UoW.Logs.LogMessage(new LogDTO { Message = ex.Message, Ex = ex });
                }
            }

            // The endpoint is built from the session's CompanyURL, so it changes with the
            // logged-in company.
            var url = SqlUoW.Sessions.CompanyURL + "/api/Files/Upload";

            using (var client = new HttpClient(new RetryMessageHandler(new HttpClientHandler())))
            {
                try
                {
                    // File metadata travels in request headers. Latitude and longitude use the
                    // invariant culture so the decimal separator is always "."; for example, 52.5
                    // is sent as "52.5" even on a device whose locale writes "52,5".
                    client.DefaultRequestHeaders.Add(TelviVo.DataAccess.Properties.Resources.Authorization, SqlUoW.Sessions.BearerToken);
                    client.DefaultRequestHeaders.Add("DocumentSummary", image.Comment);
                    client.DefaultRequestHeaders.Add("ModuleContentId", image.ModuleContentId.ToString());
                    client.DefaultRequestHeaders.Add("DocumentName", Path.GetFileName(image.Path));
                    client.DefaultRequestHeaders.Add("OwnerUserId", Convert.ToString(SqlUoW.Sessions.UserGroupId.Value));
                    client.DefaultRequestHeaders.Add("OwnerGroupId", Convert.ToString(SqlUoW.Sessions.UserGroupId.Value));
                    client.DefaultRequestHeaders.Add("Latitude", position.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    client.DefaultRequestHeaders.Add("Longitude", position.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture));

                    // The single multipart part is named "image" and always labelled image/jpeg,
                    // documents included.
                    var requestContent = new MultipartFormDataContent();
                    var imageContent = new ByteArrayContent(imageBytes);
                    imageContent.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("image/jpeg");
                    requestContent.Add(imageContent, "image", Path.GetFileName(image.Path));

                    var response = await client.PostAsync(url, requestContent);
                    // The document id comes from the DocumentDTO in the response body. An
                    // unsuccessful status leaves it at 0.
                    if (response.IsSuccessStatusCode && response.Content != null)
                    {
                        var uploadResult = JsonConvert.DeserializeObject<DocumentDTO>(response.Content.ReadAsStringAsync().Result);
                        documentId = uploadResult.DocumentId;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while building or sending the request is logged and yields 0,
                    // so the image stays pending.
                    UoW.Logs.LogMessage(new LogDTO { Message = ex.Message, Ex = ex });
                    return documentId;
                }
            }
            return documentId;
        }
        #endregion Methods
    }
}
