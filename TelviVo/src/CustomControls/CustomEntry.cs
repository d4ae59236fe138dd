using System.Collections.Generic;
using System.Linq;
using TelviVo.DataModel.Enum;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Services;
using Xamarin.Forms;

namespace TelviVo.CustomControls
{
    /// <summary>
    /// Entry twin of CustomEditor: checks its text against the attached QuestionDto on every text
    /// change and reports the outcome through IsValid, ErrorStrings and the text color.
    /// </summary>
    public class CustomEntry : Entry
    {
        public static readonly BindableProperty QuestionDtoProperty =
            BindableProperty.Create("QuestionDto", typeof(QuestionDTO), typeof(CustomEntry), null);

        public static readonly BindableProperty IsValidProperty =
            BindableProperty.Create("IsValid", typeof(bool), typeof(CustomEntry), false, BindingMode.OneWayToSource);

        public static readonly BindableProperty ErrorStringsProperty =
            BindableProperty.Create("ErrorStrings", typeof(List<string>), typeof(CustomEntry), null, BindingMode.OneWayToSource);

        public static readonly BindableProperty HideEntryUnderlineProperty =
            BindableProperty.Create("HideEntryUnderline", typeof(bool), typeof(CustomEntry), false);

        public static readonly BindableProperty DisplayBorderProperty =
            BindableProperty.Create("DisplayBorder", typeof(bool), typeof(CustomEntry), false);

        public bool HideEntryUnderline
        {
            get => (bool)GetValue(HideEntryUnderlineProperty);
            set => SetValue(HideEntryUnderlineProperty, value);
        }

        public bool DisplayBorder
        {
            get => (bool)GetValue(DisplayBorderProperty);
            set => SetValue(DisplayBorderProperty, value);
        }

        public List<string> ErrorStrings
        {
            get => (List<string>)GetValue(ErrorStringsProperty);
            set => SetValue(ErrorStringsProperty, value);
        }

        public QuestionDTO QuestionDto
        {
            get => (QuestionDTO)GetValue(QuestionDtoProperty);
            set => SetValue(QuestionDtoProperty, value);
        }

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            set => SetValue(IsValidProperty, value);
        }

        public CustomEntry()
        {
            ErrorStrings = new List<string>();
            // Only what the user types is checked: when the single-question page takes an answer
            // view down, its text empties while it is still bound to its question, and that
            // must not mark the question's answer as missing.
            TextChanged += (sender, e) =>
            {
                if (IsFocused)
                {
                    ValidateEntry(e.NewTextValue);
                }
            };
        }

        /// <summary>
        /// Same rules as CustomEditor: without a QuestionDto every value passes; text of question
        /// types 1 and 2 must fit MaximumLength, an e-mail answer must be an address and a phone
        /// answer must hold ten digits; empty text fails only when the question is required.
        /// </summary>
        void ValidateEntry(string value)
        {
            var validationErrors = new List<string>();

            if (QuestionDto != null)
            {
                if (!string.IsNullOrEmpty(value))
                {
                    if ((QuestionDto.QuestionTypeId == (int)QuestionType.Text || QuestionDto.QuestionTypeId == (int)QuestionType.TextArea)
                        && QuestionDto.MaximumLength != null && value.Length > QuestionDto.MaximumLength)
                    {
                        validationErrors.Add("Length cannot be longer than " + QuestionDto.MaximumLength + " characters. Current: " + value.Length);
                    }
                    else if (QuestionDto.QuestionTypeId == (int)QuestionType.Email && !EmailService.EmailAddressIsValid(value))
                    {
                        validationErrors.Add("Invalid Email Address. Must be in the _@_._ form.");
                    }
                    else if (QuestionDto.QuestionTypeId == (int)QuestionType.Phone && value.Count(char.IsDigit) != 10)
                    {
                        validationErrors.Add("Invalid Phone number format. Must be in the (xxx) xxx-xxxx form.");
                    }
                }
                else if (QuestionDto.IsRequired == true)
                {
                    validationErrors.Add("This field is required");
                }
            }

            IsValid = validationErrors.Count == 0;
            TextColor = IsValid ? Color.Black : Color.Red;
            ErrorStrings = validationErrors;
        }
    }
}
