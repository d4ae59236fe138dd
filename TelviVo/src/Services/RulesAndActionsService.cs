/*
 * Decides whether a survey condition holds for a question's current answer. EvaluateCondition is
 * the entry point: it rejects hidden questions and empty conditions, then branches on the
 * condition's value type. Choice answers go to list comparison; int and decimal answers go to one
 * numeric comparison that uses only the first condition value and the first answer entry. Negated
 * operators are built by inverting the positive helpers. All members are static and share no
 * state.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.TransferObjects;
using TelviVo.ViewModel;

namespace TelviVo.Services
{
    public static class RulesAndActionsService
    {
        public static bool EvaluateCondition(ConditionDTO condition, SurveyInstanceQuestionVM question)
        {
            // A hidden question or a condition with no values never applies, even for NotEquals or
            // NotContains.
            if (condition.ConditionValues.Count == 0 || !question.IsVisible)
                return false;

            // An id with no matching Operator member still casts, then falls to the default branch
            // of the later switch and yields false.
            var conditionOperator = (Operator)condition.OperatorId;
            // An unmatched value type id reaches the default case below and yields false.
            var conditionValueType = (ConditionValueType) condition.ConditionValueTypeId.Value;

            switch (conditionValueType)
            {
                case ConditionValueType.Value:
                    // Condition values with no Value are dropped before comparing, but answers are
                    // not. For example, condition [3, null] against answer [3] compares [3] with
                    // [3], so Equals is true.
                    return
                        EvaluateValueCondition(
                                               conditionOperator,
                                               condition.ConditionValues.Where(x => x.Value.HasValue).ToList(),
                                               question.AnswerContentDto.AnswerContentValues.ToList());
                case ConditionValueType.Int:
                    // With no int answer, every operator gives false, including NotEquals.
                    if (!question.AnswerContentDto.AnswerContentInts.Any())
                        return false;
                    // The first condition value's Int converts implicitly to double?, so int and
                    // decimal conditions share one comparison path.
                    return EvaluateNumericCondition(
                                                    conditionOperator,
                                                    condition.ConditionValues.First().Int,
                                                    question.AnswerContentDto.AnswerContentInts.First().Value);
                case ConditionValueType.Decimal:
                    if (!question.AnswerContentDto.AnswerContentDecimals.Any())
                        return false;
                    // Decimal condition text is parsed with the invariant culture, so "2.5" reads
                    // the same whatever the device's locale. Null or empty text becomes null,
                    // which gives false. The answer decimal is cast to double, so Equals compares
                    // the two as doubles.
                    return EvaluateNumericCondition(
                                                    conditionOperator,
                                                    string.IsNullOrEmpty(condition.ConditionValues.First().Decimal)
                                                        ? (double?)null
                                                        : double.Parse(condition.ConditionValues.First().Decimal, CultureInfo.InvariantCulture),
                                                    (double)question.AnswerContentDto.AnswerContentDecimals.First().Value);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Contains means the two lists overlap, and NotAny is its inverse. Ordering operators such
        /// as GreaterThan have no meaning for choice answers and give false.
        /// </summary>
        public static bool EvaluateValueCondition(Operator conditionOperator, List<ConditionValueDTO> conditionValues, List<AnswerContentValueDTO> answerValues)
        {
            switch (conditionOperator)
            {
                case Operator.Equals:
                    return ValueListEquals(conditionValues, answerValues);
                case Operator.NotEquals:
                    return !ValueListEquals(conditionValues, answerValues);
                case Operator.Contains:
                    return ValueListAny(conditionValues, answerValues);
                case Operator.NotAny:
                    return !ValueListAny(conditionValues, answerValues);
                default:
                    return false;
            }
        }

        public static bool EvaluateNumericCondition(Operator conditionOperator, double? conditionValue, double answerValue)
        {
            // A null condition value never applies, whatever the operator.
            if (!conditionValue.HasValue)
                return false;

            switch (conditionOperator)
            {
                case Operator.Equals:
                    return NumericEquals(conditionValue.Value, answerValue);
                case Operator.NotEquals:
                    return !NumericEquals(conditionValue.Value, answerValue);
                case Operator.GreaterThan:
                    return NumericGreaterThan(conditionValue.Value, answerValue);
                case Operator.LessThan:
                    // LessThan is the negation of GreaterThanOrEqualTo, and LessThanOrEqualTo is
                    // the negation of GreaterThan.
                    return !NumericGreaterThanOrEqualTo(conditionValue.Value, answerValue);
                case Operator.GreaterThanEqual:
                    return NumericGreaterThanOrEqualTo(conditionValue.Value, answerValue);
                case Operator.LessThanEqual:
                    // Condition 5 and answer 5 gives NumericGreaterThan false, so LessThanEqual is
                    // true.
                    return !NumericGreaterThan(conditionValue.Value, answerValue);
                default:
                    return false;
            }
        }

        public static bool ValueListEquals(List<ConditionValueDTO> conditionValues, List<AnswerContentValueDTO> answerValues)
        {
            // Counts must match and every condition value must appear among the answers.
            // Membership is not counted per item, so condition [1, 1] equals answer [1, 2].
            return conditionValues.Count == answerValues.Count &&
                   conditionValues.TrueForAll(cv => answerValues.Any(av => av.Value == cv.Value));
        }

        public static bool ValueListAny(List<ConditionValueDTO> conditionValues, List<AnswerContentValueDTO> answerValues)
        {
            // True when at least one condition value appears among the answers. No answers gives
            // false, so NotContains then gives true.
            return conditionValues.Any(cv => answerValues.Any(av => av.Value == cv.Value));
        }

        public static bool NumericEquals(double conditionValue, double answerValue)
        {
            // Exact double comparison with no tolerance.
            return conditionValue == answerValue;
        }

        public static bool NumericGreaterThan(double conditionValue, double answerValue)
        {
            // The answer is tested against the condition, so condition 5 and answer 7 gives true.
            return answerValue > conditionValue;
        }

        /// <summary>
        /// Condition 5 and answer 5 gives true here, which makes LessThan false for the same pair.
        /// </summary>
        public static bool NumericGreaterThanOrEqualTo(double conditionValue, double answerValue)
        {
            return answerValue >= conditionValue;
        }
    }
}
