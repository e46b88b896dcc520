/*
 * Checks that a string value names a member of SQLColumnType, ignoring case, so a model property
 * can only hold a column type the data layer knows. Every failure reports the same fixed message.
 */
using System.ComponentModel.DataAnnotations;
using GARNOLIA.DataBase;

namespace GARNOLIA.API
{
    public sealed class CheckAllDataColumnTypeAttribute : ValidationAttribute
    {
        private const string _defaultErrorMessage = "Column type invalid";

        public override string FormatErrorMessage(string type)
        {
            return _defaultErrorMessage;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // A null value makes Enum.TryParse return false, so it is rejected. Case does not
            // matter: a lowercase spelling of a member name parses the same as its declared
            // spelling.
            var type = (string)value;
            SQLColumnType sqlType;
            bool canParseType = System.Enum.TryParse(type, true, out sqlType);
            
            if (!canParseType)
            {
                return new ValidationResult(FormatErrorMessage(type));
            }

            return ValidationResult.Success;
        }
    }
}
