/*
 * Pins down the expected results of static methods in the search request, distance conversion and
 * rules services, using fixed inputs. The tests share no state, so they can run in any order.
 */
using System.Collections.Generic;
using System.Linq;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Services;
using Xunit;

namespace TelviVo.Tests
{
    /// <summary>
    /// Rules of 001's services that searching, places near me and survey rules rest on.
    /// </summary>
    public class AppRulesTests
    {
        [Fact]
        public void QuickSearchMatchesTextByLikeAndNumbersWithoutPrefixByEquals()
        {
            // Three attributes yield two conditions joined by Or: a Like on the text as typed and
            // an Equals on attribute 2.
            var module = new ModuleHydratedDTO();
            module.Module.ModuleId = 7;
            module.Module.ModuleAttributes.Add(new ModuleAttributeDTO { ModuleAttributeId = 1, FieldTypeId = (int)FieldType.Text, IsPrimaryAttribute = true });
            module.Module.ModuleAttributes.Add(new ModuleAttributeDTO { ModuleAttributeId = 2, FieldTypeId = (int)FieldType.WholeNumber, IsMobileSearch = true, Prefix = "#" });
            module.Module.ModuleAttributes.Add(new ModuleAttributeDTO { ModuleAttributeId = 3, FieldTypeId = (int)FieldType.Text });

            var request = SearchRequestService.BuildSearchRequest(module, "#12", page: 2);

            Assert.Equal(7, request.Filter.ModuleId);
            Assert.Equal((int)LogicalOperator.Or, request.Filter.LogicalOperatorId);
            Assert.Equal(2, request.Page);
            var conditions = request.Filter.Conditions.ToList();
            Assert.Equal(2, conditions.Count);
            Assert.Equal((int)Operator.Like, conditions[0].OperatorId);
            Assert.Equal("#12", conditions[0].ConditionValues.Single().String);
            Assert.Equal((int)Operator.Equals, conditions[1].OperatorId);
            // The Equals value is 12, not "#12", so attribute 2's "#" prefix is taken off before
            // the number is read.
            Assert.Equal(12, conditions[1].ConditionValues.Single().Int);
            Assert.Equal(2, conditions[1].ModuleAttributeConditions.Single().ModuleAttributeId);
        }

        [Fact]
        public void DistancesConvertBetweenUnitsRoundedToWholeNumbers()
        {
            // 1 mile is 1609.344 m and 1 km is about 3280.84 ft, so these two check rounding down
            // and rounding up.
            Assert.Equal(1609, DistanceConversionService.ConvertDistances(UnitDistance.Miles, UnitDistance.Meters, 1));
            Assert.Equal(3281, DistanceConversionService.ConvertDistances(UnitDistance.Kilometers, UnitDistance.Feet, 1));
            // 2640 ft is exactly 0.5 mile, and the expected 1 means halves round up, unlike
            // Math.Round's default of rounding to even, which would give 0.
            Assert.Equal(1, DistanceConversionService.ConvertDistances(UnitDistance.Feet, UnitDistance.Miles, 2640));
        }

        [Fact]
        public void ValueListRulesCompareTheChosenAnswers()
        {
            var condition = new List<ConditionValueDTO> { new ConditionValueDTO { Value = 4 } };
            var answers = new List<AnswerContentValueDTO> { new AnswerContentValueDTO { Value = 4 }, new AnswerContentValueDTO { Value = 5 } };

            // With answers 4 and 5 against a condition of 4, Equals is expected false although one
            // answer matches, so it compares the answer set as a whole. Contains holds, and NotAny
            // fails because 4 is chosen.
            Assert.False(RulesAndActionsService.EvaluateValueCondition(Operator.Equals, condition, answers));
            Assert.True(RulesAndActionsService.EvaluateValueCondition(Operator.Contains, condition, answers));
            Assert.False(RulesAndActionsService.EvaluateValueCondition(Operator.NotAny, condition, answers));
        }

        [Fact]
        public void NumericRulesIncludeTheBoundaryOnlyForOrEqual()
        {
            // At 10 against 10 only the OrEqual form holds, and a null first value makes Equals
            // false here.
            Assert.True(RulesAndActionsService.EvaluateNumericCondition(Operator.GreaterThanEqual, 10, 10));
            Assert.False(RulesAndActionsService.EvaluateNumericCondition(Operator.LessThan, 10, 10));
            Assert.False(RulesAndActionsService.EvaluateNumericCondition(Operator.Equals, null, 10));
        }
    }
}
