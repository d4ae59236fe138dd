/*
 * Describes a document attached to a survey instance, with the survey, an optional question, its
 * summary and who created it and when.
 */
using System;
using TelviVo.DataModel.Entities;

namespace TelviVo.DataModel.TransferObjects
{
	public class DocumentsForSurveyInstanceDTO
	{
		public int DocumentId { get; set; }
		public int SurveyInstanceId { get; set; }
		public int SurveyId { get; set; }
		/// <summary>
		/// Null when the document is not tied to a particular question.
		/// </summary>
		public int? MasterQuestionId { get; set; }
		public string Summary { get; set; }
		public int CreatedByUserId { get; set; }
		public DateTimeOffset Created { get; set; }
	}
}
