/*
 * Static helpers tie each survey question type to the typed answer collection that stores its
 * answer: values, varchars, date-time offsets, decimals, documents or user groups. The helpers
 * create empty answers and copy edited answers from a question view model into a stored answer.
 * They also restore a previous answer into a view model, test whether an answer is present, equal,
 * valid or cleared, and render it as text. Most methods read only the first entry of the relevant
 * collection, which is the one-entry shape CreateAnswerContentForQuestion builds. Two more helpers
 * build score text and a condition-calculation label from survey scores.
 */
using SignaturePad.Forms;
using TelviVo.CustomControls;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.TransferObjects;
using TelviVo.SQLiteAccess.Repository;
using TelviVo.SQLiteAccess.Tables;
using TelviVo.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Image = TelviVo.SQLiteAccess.Tables.Image;
using DataModelEnum = TelviVo.DataModel.Enum;

namespace TelviVo.Services
{
    public static class SurveyService
    {
        public static List<DataModelEnum.QuestionType> QuestionsWithDefaultAnswers = new List<DataModelEnum.QuestionType>()
            {
                DataModelEnum.QuestionType.Text,
                DataModelEnum.QuestionType.Time,
                DataModelEnum.QuestionType.DateTime
            };
        public static List<DataModelEnum.QuestionType> QuestionsToValidate = new List<DataModelEnum.QuestionType>()
            {
                DataModelEnum.QuestionType.Email,
                DataModelEnum.QuestionType.Numeric,
                DataModelEnum.QuestionType.Phone,
                DataModelEnum.QuestionType.Text,
                DataModelEnum.QuestionType.TextArea
            };
        /// <summary>
        /// Builds a blank answer linked to the question's id, with exactly one empty entry in the
        /// collection that matches the question type. The sub-survey id is passed through and is
        /// null by default. For example, a Signature question gets one empty document entry, and
        /// any unlisted type falls back to one empty varchar entry.
        /// </summary>
        public static AnswerContentDTO CreateAnswerContentForQuestion(QuestionDTO question, int? subSurveyMasterQuestionId = null)
        {
            var newAnswer = new AnswerContentDTO()
            {
                MasterQuestionId = question.QuestionId,
                SubSurveyMasterQuestionId = subSurveyMasterQuestionId
            };

            // QuestionTypeId is an int, so each case casts the enum member to int for the
            // comparison.
            switch (question.QuestionTypeId)
            {
                case (int)QuestionType.Select:
                    newAnswer.AnswerContentValues.Add(new AnswerContentValueDTO());
                    break;
                case (int)QuestionType.Text:
                case (int)QuestionType.TextArea:
                case (int)QuestionType.GeoLocation:
                case (int)QuestionType.Email:
                case (int)QuestionType.Phone:
                case (int)QuestionType.Barcode:
                    newAnswer.AnswerContentVarchars.Add(new AnswerContentVarcharDTO());
                    break;
                case (int)QuestionType.Time:
                case (int)QuestionType.Date:
                case (int)QuestionType.DateTime:
                    newAnswer.AnswerContentDatetimeoffsets.Add(new AnswerContentDateTimeOffsetDTO());
                    break;
                case (int)QuestionType.Numeric:
                    newAnswer.AnswerContentDecimals.Add(new AnswerContentDecimalDTO());
                    break;
                case (int)QuestionType.File:
                case (int)QuestionType.Signature:
                case (int)QuestionType.Image:
                    newAnswer.AnswerContentDocuments.Add(new AnswerContentDocumentDTO());
                    break;
                case (int)QuestionType.UserGroup:
                    newAnswer.AnswerContentUserGroups.Add(new AnswerContentUserGroupDTO());
                    break;
                default:
                    newAnswer.AnswerContentVarchars.Add(new AnswerContentVarcharDTO());
                    break;
            }

            return newAnswer;
        }
        /// <summary>
        /// Only the collection that matches the view model's question type is replaced on
        /// AnswerToUpdate; the other collections are left as they are. Types without a case below
        /// leave AnswerToUpdate untouched.
        /// </summary>
        public static void UpdateAnswerContentForQuestion(AnswerContentDTO AnswerToUpdate, SurveyInstanceQuestionVM Question)
        {
            switch (Question.QuestionType)
            {
                case QuestionType.Select:
                    AnswerToUpdate.AnswerContentValues = Question.AnswerContentDto.AnswerContentValues;
                    break;
                case QuestionType.Text:
                case QuestionType.TextArea:
                case QuestionType.GeoLocation:
                case QuestionType.Email:
                case QuestionType.Phone:
                case QuestionType.Barcode:
                    AnswerToUpdate.AnswerContentVarchars = Question.AnswerContentDto.AnswerContentVarchars;
                    break;
                case QuestionType.Time:
                case QuestionType.Date:
                case QuestionType.DateTime:
                    AnswerToUpdate.AnswerContentDatetimeoffsets = Question.AnswerContentDto.AnswerContentDatetimeoffsets;
                    break;
                case QuestionType.Numeric:
                    AnswerToUpdate.AnswerContentDecimals = Question.AnswerContentDto.AnswerContentDecimals;
                    break;
                case QuestionType.File:
                case QuestionType.Signature:
                    // The documents are taken from the view model unless every existing document
                    // already has a positive AnswerContentId. An empty list passes All, so it is
                    // kept as it is.
                    if(!AnswerToUpdate.AnswerContentDocuments.All(x => x.AnswerContentId > 0))
                    {
                        AnswerToUpdate.AnswerContentDocuments = Question.AnswerContentDto.AnswerContentDocuments;
                    }
                    foreach (var document in AnswerToUpdate.AnswerContentDocuments)
                    {
                        // A document id of 0 marks an unsaved document; its Value is used as the
                        // image row id, and that row is flagged so the image is synced. A Value of 0
                        // is a placeholder with nothing captured yet.
                        if(document != null 
                        && document.AnswerContentDocumentId == 0
                        && document.Value > 0)
                        {
                            // Flag to do sync
                            SqlImageRepository sqlImageRepository = new SqlImageRepository();
                            // The Value of an unsaved document is looked up directly as an image
                            // row id, and the row is written back with only DoSync changed.
                            var image = sqlImageRepository.GetById<Image>(document.Value);
                            image.DoSync = true;
                            sqlImageRepository.Update(image);
                        }
                    }
                    break;
                case QuestionType.UserGroup:
                    AnswerToUpdate.AnswerContentUserGroups = Question.AnswerContentDto.AnswerContentUserGroups;
                    break;
            }
        }
        /// <summary>
        /// A null previous answer leaves the question unchanged. Otherwise the question's answer is
        /// rebuilt as a blank shell and refilled through the view model's own properties. For most
        /// types only the first entry of the previous collection is read, so that collection needs
        /// at least one entry.
        /// </summary>
        public static void ApplyPreviousAnswerToQuestion(AnswerContentDTO previousAnswerContent, SurveyInstanceQuestionVM question)
        {
            if (previousAnswerContent == null)
            {
                return;
            }
            // SubSurveyMasterQuestionId is read from the current answer before it is replaced, so
            // question.AnswerContentDto must already be set. Starting from a fresh shell stops
            // values from the old answer mixing with the restored one.
            question.AnswerContentDto = CreateAnswerContentForQuestion(question.QuestionDto, question.AnswerContentDto.SubSurveyMasterQuestionId);

            switch (question.QuestionType)
            {
                case QuestionType.Select:
                    switch (question.QuestionDisplayType)
                    {
                        case QuestionDisplayType.DropdownBox:
                            // The dropdown is matched by ValueListValueId against the first
                            // previous value; if nothing matches, the selection becomes null.
                            question.SelectedDropDownListValue = question.DisplayListValues.FirstOrDefault(x => x.ValueListValue.ValueListValueId == previousAnswerContent.AnswerContentValues[0].Value);
                            break;
                        case QuestionDisplayType.MultiSelectCheckboxes:
                        case QuestionDisplayType.RadioButtons:
                            // The selection is reset first so that only the previous answer's
                            // values are applied, each one assigned in turn through
                            // SelectedListValue.
                            question.ResetSelectList();
                            foreach (var value in previousAnswerContent.AnswerContentValues)
                            {
                                question.SelectedListValue = question.DisplayListValues.FirstOrDefault(x => x.ValueListValue.ValueListValueId == value.Value);
                            }
                            break;
                    }
                    break;;
                case QuestionType.Text:
                case QuestionType.TextArea:
                case QuestionType.Email:
                    question.TextValue = previousAnswerContent.AnswerContentVarchars[0].Value;
                    break;
                case QuestionType.Phone:
                    question.PhoneNumberText = previousAnswerContent.AnswerContentVarchars[0].Value;
                    break;
                case QuestionType.Numeric:
                    // The decimal is shown again as text using ToString in the current culture.
                    question.TextValue = previousAnswerContent.AnswerContentDecimals[0].Value.ToString();
                    break;
                case QuestionType.Date:
                case QuestionType.DateTime:
                    // Date and DateTime restore the stored clock time as is, through DateTime.
                    // Time is converted from UTC by the platform localization service instead.
                    question.SelectedDate = previousAnswerContent.AnswerContentDatetimeoffsets[0].Value.DateTime;
                    break;
                case QuestionType.Time:
                    question.SelectedTime = DependencyService.Get<IDateTimeLocalization>().GetLocalizedDateTime(previousAnswerContent.AnswerContentDatetimeoffsets[0].Value.UtcDateTime);
                    break;
                case QuestionType.UserGroup:
                    question.ResetUserGroupValues();
                    // Only Value is carried over. Each copy takes the AnswerContentId of the new
                    // shell, not the id of the previous answer.
                    question.AnswerContentDto.AnswerContentUserGroups = previousAnswerContent.AnswerContentUserGroups
                        .Select(x => new AnswerContentUserGroupDTO
                        {
                            AnswerContentId = question.AnswerContentDto.AnswerContentId,
                            Value = x.Value
                        }).ToList();
                    break;
            }
        }

        /// <summary>
        /// Checks the first entry of the type's collection against that type's "unset" marker. An
        /// empty collection, or a type with no case, gives false.
        /// </summary>
        public static bool QuestionHasAnswer(DataModelEnum.QuestionType questionType, DataModelEnum.QuestionDisplayType questionDisplayType, AnswerContentDTO answerContent)
        {
            switch (questionType)
            {
                // With values [0, 12], multi-select checkboxes count as answered because any value
                // is positive, while a dropdown or radio list does not, because only the first
                // value is checked.
                case DataModelEnum.QuestionType.Select:
                    //  Check if the DropDown/Radiobuttons/Checkboxes list selection has been made
                    return questionDisplayType == QuestionDisplayType.MultiSelectCheckboxes
                            ? (answerContent.AnswerContentValues.Count > 0 && answerContent.AnswerContentValues.Any(acv => acv.Value > 0))
                            : (answerContent.AnswerContentValues.Count > 0 && answerContent.AnswerContentValues[0].Value > 0);
                // A numeric answer also counts if it sits in the int collection rather than the
                // decimal one; First is reached only after Count is checked.
                case DataModelEnum.QuestionType.Numeric:
                    //  Check if the Decimal Value has been set
                    return (answerContent.AnswerContentDecimals.Count > 0 && answerContent.AnswerContentDecimals.First().HasValue)
                        || (answerContent.AnswerContentInts.Count > 0 && answerContent.AnswerContentInts.First().HasValue);
                case DataModelEnum.QuestionType.Signature:
                    // Besides a saved document, a signature counts as answered when the static
                    // shared signature pad is present and not blank. That check reflects whichever
                    // pad is currently registered, not this answer object.
                    return (answerContent.AnswerContentDocuments.Count > 0 && (answerContent.AnswerContentDocuments[0].Value > 0))
                        || (BindableSignaturePadView.SignaturePad != null && !BindableSignaturePadView.SignaturePad.IsBlank);
                case DataModelEnum.QuestionType.File:
                case DataModelEnum.QuestionType.Image:
                    //  Check if the document has been set
                    return answerContent.AnswerContentDocuments.Count > 0 && (answerContent.AnswerContentDocuments[0].Value > 0);
                // DateTimeOffset.MinValue marks an unset date, and Equals compares the two
                // instants.
                case DataModelEnum.QuestionType.Date:
                    //  Check if the date has been selected
                    return answerContent.AnswerContentDatetimeoffsets.Count > 0 ? !answerContent.AnswerContentDatetimeoffsets[0].Value.Equals(DateTimeOffset.MinValue) : false;
                // Only the date part is compared, so a value whose date equals MinValue's date
                // counts as unanswered even if a time is set.
                case DataModelEnum.QuestionType.DateTime:
                    //  Check if the date and time have been selected
                    return answerContent.AnswerContentDatetimeoffsets.Count > 0 ? (!answerContent.AnswerContentDatetimeoffsets[0].Value.Date.Equals(DateTimeOffset.MinValue.Date)) : false;
                // Only the time of day is compared, so a value at exactly midnight counts as
                // unanswered whatever its date.
                case DataModelEnum.QuestionType.Time:
                    //  Check if the time has been selected
                    return answerContent.AnswerContentDatetimeoffsets.Count > 0 ? (!answerContent.AnswerContentDatetimeoffsets[0].Value.TimeOfDay.Equals(DateTimeOffset.MinValue.TimeOfDay)) : false;
                case DataModelEnum.QuestionType.GeoLocation:
                    // The text "0, 0" is treated as unset coordinates, the same as blank text.
                    return answerContent.AnswerContentVarchars.Count > 0 && !String.IsNullOrWhiteSpace(answerContent.AnswerContentVarchars[0].Value) && answerContent.AnswerContentVarchars[0].Value != "0, 0";
                case DataModelEnum.QuestionType.Text:
                case DataModelEnum.QuestionType.TextArea:
                case DataModelEnum.QuestionType.Email:
                case DataModelEnum.QuestionType.Phone:
                case DataModelEnum.QuestionType.Barcode:
                    //  Check if the text field is not empty
                    return answerContent.AnswerContentVarchars.Count > 0 && !String.IsNullOrWhiteSpace(answerContent.AnswerContentVarchars[0].Value);
                case DataModelEnum.QuestionType.UserGroup:
                     // Any user group entry with a positive Value counts as an answer.
                     return answerContent.AnswerContentUserGroups.Count > 0 ? answerContent.AnswerContentUserGroups.Any(x => x.Value > 0) : false;
            }
            return false; //if question has no answer                   
        }

        /// <summary>
        /// Select and UserGroup answers are compared as sets: the counts must match and every
        /// current value must appear in the other answer, so [3, 5] equals [5, 3]. Other types
        /// compare only their first entries.
        /// </summary>
        public static bool AnswersAreEqual(AnswerContentDTO currentAnswer, AnswerContentDTO answerToCompare, DataModelEnum.QuestionType questionType)
        {
            switch (questionType)
            {
                case DataModelEnum.QuestionType.Select:
                    return currentAnswer.AnswerContentValues.Count == answerToCompare.AnswerContentValues.Count
                            && currentAnswer.AnswerContentValues.All(x => answerToCompare.AnswerContentValues.Any(y => y.Value == x.Value));
                case DataModelEnum.QuestionType.Date:
                case DataModelEnum.QuestionType.DateTime:
                case DataModelEnum.QuestionType.Time:
                    // DateTimeOffset equality compares instants, so the same moment stored with
                    // different offsets counts as equal.
                    return currentAnswer.AnswerContentDatetimeoffsets[0].Value == answerToCompare.AnswerContentDatetimeoffsets[0].Value;
                case DataModelEnum.QuestionType.Text:
                case DataModelEnum.QuestionType.TextArea:
                case DataModelEnum.QuestionType.Email:
                case DataModelEnum.QuestionType.Phone:
                case DataModelEnum.QuestionType.Barcode:
                    // A null current text is never equal. Otherwise both sides are trimmed, so "
                    // abc" equals "abc".
                    if (currentAnswer.AnswerContentVarchars[0].Value == null) return false;
                    return currentAnswer.AnswerContentVarchars[0].Value.Trim() == answerToCompare.AnswerContentVarchars[0].Value.Trim();
                case DataModelEnum.QuestionType.Numeric:
                    return currentAnswer.AnswerContentDecimals[0].Value == answerToCompare.AnswerContentDecimals[0].Value;
                case DataModelEnum.QuestionType.UserGroup:
                    return currentAnswer.AnswerContentUserGroups.Count == answerToCompare.AnswerContentUserGroups.Count
                            && currentAnswer.AnswerContentUserGroups.All(x => answerToCompare.AnswerContentUserGroups.Any(y => y.Value == x.Value));
            }
            // Types without a case, such as documents and geolocation, always compare as not
            // equal.
            return false;
        }

        /// <summary>
        /// Clears the answer by resetting view model properties only; any effect on the answer DTO
        /// comes from those setters. Types without a case are left unchanged.
        /// </summary>
        public static void ClearAnswerForQuestion(SurveyInstanceQuestionVM question)
        {
            switch (question.QuestionType)
            {
                case QuestionType.Select:
                    if (question.QuestionDisplayType == QuestionDisplayType.DropdownBox)
                    {
                        question.SelectedDropDownListValue = null;
                    }
                    else
                    {
                        question.SelectedListValue = null;
                        question.ResetSelectList();
                    }
                    break;
                case QuestionType.Date:
                case QuestionType.DateTime:
                case QuestionType.Time:
                    question.ResetDateTimeValues();
                    break;
                case QuestionType.Text:
                case QuestionType.TextArea:
                case QuestionType.Numeric:
                // GeoLocation is cleared through TextValue, like plain text.
                case QuestionType.GeoLocation:
                case QuestionType.Email:
                    question.TextValue = "";
                    break;
                case QuestionType.Phone:
                    question.PhoneNumberText = "";
                    break;
                case QuestionType.UserGroup:
                    question.ResetUserGroupValues();
                    break;
            }
        }

        /// <summary>
        /// Renders an answer for display. It returns an empty string when there is nothing to show,
        /// when a needed lookup list (valueList or users) is null, or when the type has no case.
        /// </summary>
        public static string AnswerValueToString(QuestionDTO QuestionDto, DataModelEnum.QuestionType questionType, AnswerContentDTO answerContent, ValueListDTO valueList = null, List<User> users = null)
        {
            switch (questionType)
            {
                case DataModelEnum.QuestionType.Select:
                    //  Return the selected list item texts seperated by commas
                    if (valueList != null)
                    {
                        // Entries are taken in the value list's own order, not the answer's order.
                        // For example, if the list holds 4 "Red" then 7 "Blue" and the answer has
                        // [7, 4], the result is "Red, Blue".
                        return String.Join(", ", valueList.ValueListValues.Where(x => answerContent.AnswerContentValues.Select(y => y.Value).Contains(x.ValueListValueId)).Select(z => z.Value));
                    }
                    return "";
                case DataModelEnum.QuestionType.Numeric:
                    //  Return the numeric value, formatted for commas if required
                    return answerContent?.AnswerContentDecimals[0]?.Value.ToString(QuestionDto.IsCommaFormatted ? "N0" : "G29") ?? "";
                case DataModelEnum.QuestionType.Date:
                    //  Return the date formatted to standard
                    string dateAndTimeText = answerContent?.AnswerContentDatetimeoffsets[0]?.Value.ToString();
                    return (!String.IsNullOrEmpty(dateAndTimeText)) ? DependencyService.Get<IDateTimeLocalization>().GetLocalizedDateTime(answerContent.AnswerContentDatetimeoffsets[0].Value.UtcDateTime).ToString(DateTimeConverter.DateTimeOffSetConversion()) : "";
                case DataModelEnum.QuestionType.DateTime:
                    //  Return the date and time, formatted to standard
                    string dateTimeText = answerContent?.AnswerContentDatetimeoffsets[0]?.Value.ToString();
                    // DateTime is formatted from the stored value with DateFormatConversion,
                    // without the localization step used for Date and Time.
                    return (!String.IsNullOrEmpty(dateTimeText)) ? answerContent.AnswerContentDatetimeoffsets[0].Value.ToString(DateTimeConverter.DateFormatConversion()) : "";
                case DataModelEnum.QuestionType.Time:
                    //  Return the time, 24 hour if the question is set to 24 hour time
                    string timeStringVal = answerContent?.AnswerContentDatetimeoffsets[0]?.Value.ToString();
                    // For example, 14:05 shows as "14:05" when Is24Hour is set, and as "02:05 PM"
                    // otherwise.
                    return (!String.IsNullOrEmpty(timeStringVal)) ? DependencyService.Get<IDateTimeLocalization>().GetLocalizedDateTime(answerContent.AnswerContentDatetimeoffsets[0].Value.UtcDateTime).ToString((QuestionDto.Is24Hour) ? "HH:mm" : "hh:mm tt") ?? "" : "";
                case DataModelEnum.QuestionType.Text:
                case DataModelEnum.QuestionType.TextArea:
                case DataModelEnum.QuestionType.Email:
                case DataModelEnum.QuestionType.Barcode:
                    //  Return the text field answer
                    return answerContent?.AnswerContentVarchars[0]?.Value ?? "";
                case DataModelEnum.QuestionType.Phone:
                    //  Format the text field to phone number format
                    string phoneNumber = answerContent?.AnswerContentVarchars[0]?.Value;
                    // The insert at 6 happens before the insert at 3, so the earlier insertion
                    // cannot shift the later index. For example, "5551234567" becomes
                    // "555123-4567", then "555) 123-4567", then "(555) 123-4567". Text shorter
                    // than 6 characters gives "".
                    return (phoneNumber != null && phoneNumber.Length >= 6) ? "(" + phoneNumber.Insert(6, "-").Insert(3, ") ") : "";
                case DataModelEnum.QuestionType.UserGroup:
                    if (users != null)
                    {
                        // Names are listed in the order of the users list, for every user whose
                        // UserGroupId is among the answer's values.
                        return String.Join(", ", users.Where(x => answerContent.AnswerContentUserGroups.Any(y => y.Value == x.UserGroupId)).Select(u => u.Name));
                    }
                    return "";
            }
            return "";
        }

        /// <summary>
        /// Checks only format and range, not whether an answer is present. Types without a case are
        /// valid.
        /// </summary>
        public static bool AnswerIsValid(
            QuestionDTO question,
            AnswerContentDTO answer,
            DataModelEnum.QuestionType questionType)
        {
            switch (questionType)
            {
                case DataModelEnum.QuestionType.Text:
                case DataModelEnum.QuestionType.TextArea:
                    // A null MaximumLength means there is no length limit.
                    return question.MaximumLength == null
                           || answer.AnswerContentVarchars[0].Value.Length <= question.MaximumLength;
                case DataModelEnum.QuestionType.Numeric:
                    decimal value = answer.AnswerContentDecimals[0].Value;
                    // A bound applies whenever its string is non-null. A bound that fails to parse
                    // is left at 0 by TryParse and is still applied. For example, with MaxValue
                    // "10", a value of 12 is over the maximum and the answer is invalid.
                    decimal.TryParse(question.MaxValue, out decimal maxValue);
                    bool valueIsOverMax = question.MaxValue != null && value > maxValue;
                    decimal.TryParse(question.MinValue, out decimal minValue);
                    bool valueIsUnderMin = question.MinValue != null && value < minValue;

                    return !valueIsOverMax && !valueIsUnderMin;
                case DataModelEnum.QuestionType.Email:
                    return EmailService.EmailAddressIsValid(answer.AnswerContentVarchars[0].Value);
                case DataModelEnum.QuestionType.Phone:
                    // All non-digits are stripped before counting. "(555) 123-4567" leaves 10
                    // digits and passes, while a number with a leading country code has 11 and
                    // fails.
                    var phoneNumberDigits = Regex.Replace(answer.AnswerContentVarchars[0].Value, "[^\\d]", "");

                    return phoneNumberDigits.Length == 10;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Returns "" when maxScore is zero or negative, which avoids a division by zero.
        /// actualScore is cast to double so the division is not integer division. For example, 7 of
        /// 8 gives "7/8 (87.5%)" and 2 of 3 gives "2/3 (66.67%)".
        /// </summary>
        public static string GetScoreDisplayText(int actualScore, int maxScore, string prefix = "")
        {
            if (maxScore <= 0)
            {
                return "";
            }
            return $"{prefix}{actualScore}/{maxScore} ({Math.Round((double)actualScore/maxScore * 100, 2)}%)";
        }

        /// <summary>
        /// Yields text only when scoring and condition calculation are both enabled and at least
        /// one question is a condition-calculation question; otherwise it returns an empty string.
        /// It sums the scores of the scored questions, then labels the result with a matching
        /// range.
        /// </summary>
        public static string GetConditionCalculationDisplayText(SurveyDTO survey, SurveyInstanceHydrateDTO surveyInstance, List<QuestionDTO> questions)
        {
            // The name "UnKnown" stays when the survey has no condition calculations or when no
            // range matches.
            ConditionCalculationHash hash = new ConditionCalculationHash()
            {
                Name = "UnKnown",
                Score = 0M,
                PossibleScore = 0M,
            };
            hash.HasQuestions = questions.Any(x => x.IsConditionCalculation);
            if(survey.EnableScoring
            && survey.EnableConditionCalculation
            && hash.HasQuestions)
            {
                var scoreQuestions = questions.Where(x => x.IsConditionCalculation && x.Scores.Any());
                foreach (var question in scoreQuestions)
                {
                    // Takes the first selected value id among this question's answers. With no
                    // answer the id is 0, which adds a score only if a score entry is keyed to 0.
                    var userAnswer = surveyInstance.AnswerContents
                        .Where(x => x.MasterQuestionId == question.QuestionId)
                        .SelectMany(x => x.AnswerContentValues)
                        ?.FirstOrDefault();

                    int selectedValueValueId = userAnswer?.Value ?? 0;
                    hash.Score += question.Scores.FirstOrDefault(x => x.ValueListValueId == selectedValueValueId)?.Value ?? 0;
                    // The possible score grows by the question's highest score value. For example,
                    // with scores 0, 5 and 10 and the answer worth 5, Score gains 5 and
                    // PossibleScore gains 10.
                    hash.PossibleScore += question.Scores.Max(x => x.Value).Value;
                }
                if (survey.ConditionCalculations.Any())
                {
                    // Only the first condition calculation is used. A range matches when Percent
                    // lies within its bounds inclusively, a missing bound is open, and the first
                    // matching range in list order wins. For example, bounds of 50 and 80 match a
                    // Percent of 75.
                    var range = survey.ConditionCalculations.First().ConditionCalculationRanges.FirstOrDefault(r => (!r.LowerScore.HasValue || ((hash.Percent >= r.LowerScore) && r.LowerScore.HasValue)) 
                    && (!r.UpperScore.HasValue || (hash.Percent <= r.UpperScore && r.UpperScore.HasValue)));
                    if(range != null)
                    {
                        hash.Name = range.Name;
                    }
                }
                // The returned text comes from the hash's DisplayValue, built from the summed
                // scores and the chosen range name.
                return hash.DisplayValue;
            }
            return string.Empty;
        }
    }
}
