/*
 * Models a question-group tree of fixed depth: level 0 holds level 1 children, level 1 holds level
 * 2, level 2 holds level 3, and level 3 holds only questions. Every level takes the common group
 * fields from the base class. The two generic bases differ only in whether they have a child-group
 * collection.
 */
using System;
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects {
    public class QuestionGroupBaseDTO {
        public Int32 QuestionGroupId { get; set; }
        public Int32? MasterQuestionGroupId { get; set; }
        public Int32? ParentQuestionGroupId { get; set; }
        public Int32? SurveyId { get; set; }
        public String Name { get; set; }
        public Int32 OrderBy { get; set; }
        public Int32? Version { get; set; }
        public Boolean IsDeleted { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public Int32 CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    }

    public abstract class QuestionGroupFullDTO<T, U> : QuestionGroupBaseDTO {
        public QuestionGroupFullDTO() {
            // Both collections are HashSets, so iteration order isn't guaranteed. These classes
            // keep default reference equality, so adding the same instance twice stores it once.
            this.Questions = new HashSet<U>();
            this.QuestionGroupChildren = new HashSet<T>();
        }

        public ICollection<U> Questions { get; set; }
        public ICollection<T> QuestionGroupChildren { get; set; }
    }

    public abstract class QuestionGroupLiteDTO<T> : QuestionGroupBaseDTO {
        public QuestionGroupLiteDTO() {
            this.Questions = new HashSet<T>();
        }

        public ICollection<T> Questions { get; set; }
    }

    public class QuestionGroupL0DTO : QuestionGroupFullDTO<QuestionGroupL1DTO, QuestionDTO> {
    }

    public class QuestionGroupL1DTO : QuestionGroupFullDTO<QuestionGroupL2DTO, QuestionDTO> {
    }

    public class QuestionGroupL2DTO : QuestionGroupFullDTO<QuestionGroupL3DTO, QuestionDTO> {
    }

    public class QuestionGroupL3DTO : QuestionGroupLiteDTO<QuestionDTO> {
    }
}
