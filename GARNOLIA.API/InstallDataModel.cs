/*
 * Installation form data: a connection string checked by CheckConnectionString, a password with a
 * matching confirmation, and an email, all required by RequiredCustom. The display names are
 * Russian labels.
 */
using System.ComponentModel.DataAnnotations;

namespace GARNOLIA.API
{
    public class InstallDataModel
    {
        [RequiredCustom]
        [CheckConnectionString]
        [Display(Name = "Строка подключения к базе данный MS SQL")]
        public string ConnectionString
        {
            get;
            set;
        }

        [Display(Name = "Пароль")]
        [DataType(DataType.Password)]
        [RequiredCustom]
        public string SAPassword
        {
            get;
            set;
        }

        /// <summary>
        /// Compare finds the other property by the string "SAPassword". Renaming that property
        /// without updating this string breaks the check.
        /// </summary>
        [Compare("SAPassword", ErrorMessage = "The password and confirmation password do not match.")]
        [Display(Name = "Повторите пароль")]
        [RequiredCustom]
        [DataType(DataType.Password)]
        public string SAPasswordConfirm
        {
            get;
            set;
        }

        [Display(Name = "Адрес электронной почты")]
        [RequiredCustom]
        public string Email
        {
            get;
            set;
        }
    }
}
