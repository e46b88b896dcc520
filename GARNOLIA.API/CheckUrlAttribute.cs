/*
 * URL-decodes a link value, strips its leading and trailing slashes, and rejects it when
 * FilesUtilites.IsTrueUrlPath returns false. Null and empty values pass without the check.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace GARNOLIA.API
{
    public class CheckUrlAttribute: ValidationAttribute
    {
        private static readonly string _defaultErrorMessage = "Ссылка не может содержать следующие знаки: ~ \" # % & * : < > ? \\ { | }.";
        
        public override string FormatErrorMessage(string name)
        {
            return _defaultErrorMessage;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            string url = value != null ? (string)value : string.Empty;
            if (!string.IsNullOrEmpty(url))
            {
                // Example: "%2Fnews%2Fitem%2F" decodes to "/news/item/" and trims to "news/item",
                // so encoded characters are judged in decoded form.
                url = HttpUtility.UrlDecode(url).Trim('/');
                var isTrue = FilesUtilites.IsTrueUrlPath(url);
                if (!isTrue)
                {
                    return new ValidationResult(FormatErrorMessage(validationContext.DisplayName));
                }
            }

            return ValidationResult.Success;
        }
    }
}
