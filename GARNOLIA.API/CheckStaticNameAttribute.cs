/*
 * Accepts only names made of digits and the letters a to z, in either case. The Russian message
 * says only Latin letters and digits are allowed.
 */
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
            // Null fails outright, unlike the empty string, which the pattern below accepts.
            if (value == null)
            {
                return new ValidationResult(FormatErrorMessage(validationContext.DisplayName));
            }
            var name = (string)value;
            // Because of the star, an empty string matches and passes. For example, "Item2"
            // passes, while "my-list" fails on the hyphen. The Regex is built anew on every call.
            var reg = new Regex("^[\\da-z]*$", RegexOptions.IgnoreCase);
            var isValid = reg.IsMatch(name);
            if (!isValid)
            {
                return new ValidationResult(FormatErrorMessage(validationContext.DisplayName));
            }

            return ValidationResult.Success;
        }
    }
}
