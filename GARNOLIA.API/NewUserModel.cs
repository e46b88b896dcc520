/*
 * New user form. User name, password, confirmation and email are all required. Compare makes
 * PasswordConfirm equal Password, with a Russian mismatch message.
 */
using System.ComponentModel.DataAnnotations;

namespace GARNOLIA.API
{
    public class NewUserModel
    {
        [RequiredCustom]
        [Display(Name = "Имя пользователя")]
        public string UserName
        {
            get;
            set;
        }

        [Display(Name = "Пароль")]
        [DataType(DataType.Password)]
        [RequiredCustom]
        public string Password
        {
            get;
            set;
        }

        /// <summary>
        /// Compare locates the other property by the string "Password", so that string must match
        /// the property's name.
        /// </summary>
        [RequiredCustom]
        [DataType(DataType.Password)]
        [Compare("Password", ErrorMessage = "Пароли не совпадают.")]
        [Display(Name = "Еще раз пароль")]
        public string PasswordConfirm
        {
            get;
            set;
        }

        [RequiredCustom]
        [Display(Name = "E-mail")]
        public string Email
        {
            get;
            set;
        }
    }
}
