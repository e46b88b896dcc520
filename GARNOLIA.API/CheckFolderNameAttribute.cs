/*
 * Validation attribute that passes null, empty, or any string that Uri.IsWellFormedUriString
 * accepts as a well-formed relative URI, and otherwise fails with one fixed message whatever the
 * field's display name.
 */
namespace GARNOLIA.API
{
    using System;
    using System.ComponentModel.DataAnnotations;

    public class CheckFolderNameAttribute : ValidationAttribute
    {
        private static readonly string _defaultErrorMessage = @"Не правильное имя папки.";
        public override string FormatErrorMessage(string name)
        {
            return _defaultErrorMessage;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // A non-string value makes this cast throw InvalidCastException; null and empty skip
            // the URI test and count as valid.
            string stringValue = value != null ? (string)value : string.Empty;

            if (!string.IsNullOrEmpty(stringValue))
            {
                bool isValid = Uri.IsWellFormedUriString(stringValue, UriKind.Relative);

                if (!isValid)
                {
                    return new ValidationResult(FormatErrorMessage(validationContext.DisplayName));
                }
            }

            return ValidationResult.Success;
        }
    }


}
