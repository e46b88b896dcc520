/*
 * Checks page content by running ListDataWebPart.ParsePageHTML on it. Any exception makes the
 * value invalid, and the exception message is put into the Russian "page content is invalid" text.
 * A null value passes.
 */
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;

namespace GARNOLIA.API
{
    public class ValidPageContentAttribute: ValidationAttribute
    {
        private const string _defaultErrorMessage = "Контент страницы не верен. {0}";

        public override string FormatErrorMessage(string name)
        {
            return string.Format(_defaultErrorMessage, name);
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value != null)
            {
                try
                {
                    // A fresh, empty WebPartsPages dictionary is passed on each call. The parse
                    // result is not kept, so only whether the parse throws matters.
                    ListDataWebPart.ParsePageHTML(value.ToString(), new ParsePageHTMLData() { WebPartsPages = new Dictionary<string, int>() });
                }
                catch (System.Exception ex)
                {
                    return new ValidationResult(FormatErrorMessage(ex.Message));
                }
            }

            return ValidationResult.Success;
        }
    }
}
