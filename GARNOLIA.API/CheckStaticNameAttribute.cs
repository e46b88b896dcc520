using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;

namespace GARNOLIA.API
{
    public class CheckStaticNameAttribute: ValidationAttribute
    {
        private const string _defaultErrorMessage = "Имя введено не верно. Допускается вводить только латинские буквы и цифры.";
        
        public override string FormatErrorMessage(string name)
        {
            return _defaultErrorMessage;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value == null)
            {
                var errorMessage = FormatErrorMessage(validationContext.DisplayName);
                return new ValidationResult(errorMessage);
            }
            var name = (string)value;
            var reg = new Regex("^[\\da-z]*$", RegexOptions.IgnoreCase);
            var isValid = reg.IsMatch(name);
            if (!isValid)
            {
                var errorMessage = FormatErrorMessage(validationContext.DisplayName);
                return new ValidationResult(errorMessage);
            }

            return ValidationResult.Success;
        }
    }
}
