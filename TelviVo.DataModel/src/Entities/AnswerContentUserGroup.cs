/*
 * Links a user-group value to an AnswerContent. Unlike its siblings, it does not implement
 * IContent.
 */
namespace TelviVo.DataModel.Entities
{
    public class AnswerContentUserGroup
    {

        public int AnswerContentUserGroupId { get; set; }
        public int AnswerContentId { get; set; }
        public int Value { get; set; }

        public virtual AnswerContent AnswerContent { get; set; }
    }
}
