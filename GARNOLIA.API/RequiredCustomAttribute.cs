/*
 * Required check used across the models. It fails when the value is null or an empty string,
 * always with the same Russian message saying the column must be filled in.
 */
using System.ComponentModel.DataAnnotations;

namespace GARNOLIA.API
{
    public class RequiredCustomAttribute: ValidationAttribute
    {
        private static readonly string _defaultErrorMessage = "Столбец обязателен для заполнения";
        
        public override string FormatErrorMessage(string name)
        {
            return _defaultErrorMessage;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // The value is cast to string, so this only suits string properties. Whitespace-only
            // text passes, because only IsNullOrEmpty is tested.
            var str = value != null ? (string)value : string.Empty;
            if (string.IsNullOrEmpty(str))
            {
                return new ValidationResult(FormatErrorMessage(validationContext.DisplayName));
            }

            return ValidationResult.Success;
        }
    }
}
