/*
 * Holds one answer of a survey instance together with its typed value rows. There are nine
 * separate lists, for booleans, date-time offsets, decimals, documents, integers, text, values,
 * varchars and user groups. Each row points back to its answer through AnswerContentId.
 */
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    public class AnswerContentDTO
    {
        /// <summary>
        /// All nine lists start empty and no other member sets them, so a new object can take rows
        /// of any type without null checks.
        /// </summary>
        public AnswerContentDTO()
        {
            AnswerContentBits = new List<AnswerContentBitDTO>();
            AnswerContentDatetimeoffsets = new List<AnswerContentDateTimeOffsetDTO>();
            AnswerContentDecimals = new List<AnswerContentDecimalDTO>();
            AnswerContentDocuments = new List<AnswerContentDocumentDTO>();
            AnswerContentInts = new List<AnswerContentIntDTO>();
            AnswerContentTexts = new List<AnswerContentTextDTO>();
            AnswerContentValues = new List<AnswerContentValueDTO>();
            AnswerContentVarchars = new List<AnswerContentVarcharDTO>();
            AnswerContentUserGroups = new List<AnswerContentUserGroupDTO>();
        }

        public int AnswerContentId { get; set; }
        public int SurveyInstanceId { get; set; }
        public int MasterQuestionId { get; set; }
        public int? SubSurveyMasterQuestionId { get; set; }
        public int LoopOrder { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
        public IList<AnswerContentBitDTO> AnswerContentBits { get; set; }
        /// <summary>
        /// The property name is spelled Datetimeoffsets while its element type uses DateTimeOffset;
        /// code that refers to this list by name must use this spelling.
        /// </summary>
        public IList<AnswerContentDateTimeOffsetDTO> AnswerContentDatetimeoffsets { get; set; }
        public IList<AnswerContentDecimalDTO> AnswerContentDecimals { get; set; }
        public IList<AnswerContentDocumentDTO> AnswerContentDocuments { get; set; }
        public IList<AnswerContentIntDTO> AnswerContentInts { get; set; }
        public IList<AnswerContentTextDTO> AnswerContentTexts { get; set; }
        public IList<AnswerContentValueDTO> AnswerContentValues { get; set; }
        public IList<AnswerContentVarcharDTO> AnswerContentVarchars { get; set; }
        public IList<AnswerContentUserGroupDTO> AnswerContentUserGroups { get; set; }
    }
}
