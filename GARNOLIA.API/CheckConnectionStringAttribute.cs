/*
 * Rejects a connection string when GARNOLIAInstall.IsTrueConnectionString returns false.
 */
using System.ComponentModel.DataAnnotations;

namespace GARNOLIA.API
{
    public sealed class CheckConnectionStringAttribute : ValidationAttribute
    {
        private const string _defaultErrorMessage = "Bad connection string";

        /// <summary>
        /// The argument is ignored, so the display name passed in by IsValid never appears in the
        /// text.
        /// </summary>
        public override string FormatErrorMessage(string name)
        {
            return _defaultErrorMessage;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // The value is cast straight to string, and IsTrueConnectionString alone decides any
            // value, null included.
            var connectionString = (string)value;
            var isTrue = GARNOLIAInstall.IsTrueConnectionString(connectionString);
            
            if (!isTrue)
            {
                return new ValidationResult(FormatErrorMessage(validationContext.DisplayName));
            }

            return ValidationResult.Success;
        }
    }
}
