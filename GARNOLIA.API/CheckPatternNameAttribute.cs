/*
 * Fails validation when Patterns.IsPatternExists reports an existing pattern with the given name,
 * so new patterns get names not already in use. The Russian message reads: a pattern with this
 * name already exists.
 */
using System.ComponentModel.DataAnnotations;

namespace GARNOLIA.API
{
    public class CheckPatternNameAttribute: ValidationAttribute
    {
        private const string _defaultErrorMessage = "Шаблон с таким именем уже существует.";
        
        public override string FormatErrorMessage(string name)
        {
            return _defaultErrorMessage;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // A null value counts as valid here. Whether a value is present is checked separately
            // by RequiredCustom.
            if (value != null)
            {
                var namePattern = value.ToString();
                var isExists = Patterns.IsPatternExists(namePattern);
                if (isExists)
                {
                    return new ValidationResult(FormatErrorMessage(string.Empty));
                }
            }

            return ValidationResult.Success;
        }
    }
}
