/*
 * View model for editing a user's name and e-mail; both fields are required and carry display
 * labels.
 */
using System.ComponentModel.DataAnnotations;

namespace GARNOLIA.API
{
    public class EditUserModel
    {
        [RequiredCustom]
        [Display(Name = "Имя пользователя")]
        public string UserName { get; set; }

        [RequiredCustom]
        [Display(Name = "E-mail")]
        public string Email { get; set; }
    }
}
