/*
 * Login form. User name and password must be non-empty through RequiredCustom, and the password
 * carries the Password data type. RememberMe is optional. The labels are in Russian.
 */
using System.ComponentModel.DataAnnotations;

namespace GARNOLIA.API
{
    public class LoginModel
    {
        [RequiredCustom]
        [Display(Name = "Имя пользователя")]
        public string UserName
        {
            get;
            set;
        }

        [RequiredCustom]
        [DataType(DataType.Password)]
        [Display(Name = "Пароль")]
        public string Password
        {
            get;
            set;
        }

        [Display(Name = "Оставаться в системе")]
        public bool RememberMe
        {
            get;
            set;
        }
    }
}
