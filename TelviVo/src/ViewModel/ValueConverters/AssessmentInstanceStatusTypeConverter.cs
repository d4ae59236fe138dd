using System;
using System.Globalization;
using TelviVo.DataAccess.Enums;
using Xamarin.Forms;

namespace TelviVo.ViewModel.ValueConverters
{
    /// <summary>
    /// Turns a status into a bool by comparing it with the status given as the converter parameter.
    /// </summary>
    public class AssessmentInstanceStatusTypeConverter : IValueConverter
    {
        /// <summary>
        /// True only when value and parameter are both AssessmentSurveyInstanceStatus and equal;
        /// any other type gives false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //Check to see that we can do the conversion.
            if (value.GetType() != typeof(AssessmentSurveyInstanceStatus) || parameter.GetType() != typeof(AssessmentSurveyInstanceStatus))
                return false;

            //Return the comparison.
            return (AssessmentSurveyInstanceStatus)value == (AssessmentSurveyInstanceStatus)parameter;
        }

        /// <summary>
        /// Returns the same bool test, not a status.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //Check to see that we can do the conversion.
            if (value.GetType() != typeof(AssessmentSurveyInstanceStatus) || parameter.GetType() != typeof(AssessmentSurveyInstanceStatus))
                return false;

            //Return the comparison.
            return (AssessmentSurveyInstanceStatus)value == (AssessmentSurveyInstanceStatus)parameter;
        }
    }
}
