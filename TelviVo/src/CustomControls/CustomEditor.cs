/*
 * Editor that checks its own text against a bound QuestionDTO on every text change and reports the
 * result. The result goes back through the one-way-to-source IsValid and ErrorStrings properties,
 * and the text color turns red for invalid input or black for valid input. With no QuestionDto
 * bound, input always counts as valid.
 */
using System.Collections.Generic;
using TelviVo.DataModel.TransferObjects;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TelviVo.CustomControls
{
    public class CustomEditor : Editor
    {
        /// <summary>
        /// Holds the question whose rules drive validation; it is read-only from code and is only
        /// supplied by binding.
        /// </summary>
        public static readonly BindableProperty QuestionDtoProperty =
            BindableProperty.CreateAttached("QuestionDto", typeof(QuestionDTO), typeof(CustomEditor), null,
                BindingMode.OneWay, null, null,
                null, null, null);

        /// <summary>
        /// OneWayToSource lets the control push its validity out to the bound source, not read it
        /// in.
        /// </summary>
        public static readonly BindableProperty IsValidProperty =
            BindableProperty.CreateAttached("IsValid", typeof(bool), typeof(CustomEditor), false,
                BindingMode.OneWayToSource, null, null,
                null, null, null);

        /// <summary>
        /// Gets a new list after each validation, so a bound source always receives a fresh
        /// reference.
        /// </summary>
        public static readonly BindableProperty ErrorStringsProperty =
            BindableProperty.CreateAttached("ErrorStrings", typeof(List<string>), typeof(CustomEditor), null,
                BindingMode.OneWayToSource, null, null,
                null, null, null);

        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.CreateAttached("Placeholder", typeof(string), typeof(CustomEditor), string.Empty,
                BindingMode.OneWay, null, null,
                null, null, null);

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

        public QuestionDTO QuestionDto => (QuestionDTO)GetValue(QuestionDtoProperty);

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            set => SetValue(IsValidProperty, value);
        }

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        /// <summary>
        /// Validation first runs on the first text change; until then IsValid keeps its default of
        /// false.
        /// </summary>
        public CustomEditor()
        {
            ErrorStrings = new List<string>();
            TextChanged += OnValidateEntry;
        }

        ~CustomEditor()
        {
            TextChanged -= OnValidateEntry;
        }

        void OnValidateEntry(object sender, TextChangedEventArgs e)
        {
            ValidateEntry(e.NewTextValue);
        }

        /// <summary>
        /// Builds a fresh error list on each call. Empty or null text only triggers the required
        /// check. Non-empty text gets only the type-specific checks.
        /// </summary>
        void ValidateEntry(string value = "")
        {
            var validationErrors = new List<string>();

            if (QuestionDto != null)
            {
                if (value != "" && value != null)
                 {
                      // Only Text and TextArea questions have content rules; non-empty text for
                      // any other question type passes.
                      switch (QuestionDto.QuestionTypeId)
                    {
                            case (int)DataModel.Enum.QuestionType.Text:
                            case (int)DataModel.Enum.QuestionType.TextArea:
                                ValidateText(value, validationErrors);
                                break;
                    }
                 }
                 else
                 {
                          // Value is empty/null - required is checked here
                          if (QuestionDto.IsRequired == true)
                          {
                              validationErrors.Add("This field is required");
                          }
                 }
            }

                // Any single error marks the field invalid. For example, empty text on a required
                // question gives one error, so IsValid becomes false and the text turns red.
                if (validationErrors.Count > 0)
                {
                    IsValid = false;
                    this.TextColor = Color.Red;
                } else
                {
                    IsValid = true;
                    this.TextColor = Color.Black;
                }

            ErrorStrings = validationErrors;
        }

        /// <summary>
        /// For example, with MaximumLength 10 and 12 characters, this adds "Length cannot be longer
        /// than 10 characters. Current: 12" and returns false. A null MaximumLength means no limit.
        /// </summary>
        bool ValidateText(string value, List<string> ValidationErrors)
        {
            if (value != null && QuestionDto.MaximumLength != null)
            {
                if (value.Length > QuestionDto.MaximumLength)
                {
                    ValidationErrors.Add("Length cannot be longer than " + QuestionDto.MaximumLength + " characters. Current: " + value.Length);
                    return false;
                }
            }
            return true;
        }
    }
}
