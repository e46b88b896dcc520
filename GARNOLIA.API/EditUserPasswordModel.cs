/*
 * View model for setting a user's new password: user name and new password are required, and the
 * confirmation must equal NewPassword.
 */
using System.ComponentModel.DataAnnotations;

namespace GARNOLIA.API
{
    public class EditUserPasswordModel
    {
        [RequiredCustom]
        [Display(Name = "Имя пользователя")]
        public string UserName { get; set; }

        [RequiredCustom]
        [DataType(DataType.Password)]
        [Display(Name = "Новый пароль")]
        public string NewPassword { get; set; }

        [RequiredCustom]
        [DataType(DataType.Password)]
        [Compare("NewPassword", ErrorMessage = "Пароли не совпадают.")]
        [Display(Name = "Еще раз пароль")]
        public string NewPasswordConfirm { get; set; }
    }
}
