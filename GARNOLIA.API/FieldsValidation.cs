/*
 * Checks the values of a list item against the SQL types of the list's columns and collects a
 * message for each value that fails. The collection overload walks the value columns, looks each
 * one up in the list description and dispatches on the column type to a parse check or a length
 * check. Every check appends to the shared errors list instead of throwing. Null or empty values
 * pass for every handled type.
 */
namespace GARNOLIA.API
{
    using GARNOLIA.DataBase;
    using GARNOLIA.DataBase.ListsValues;

    using System;
    using System.Collections.Generic;

    public class FieldsValidation
    {
        /// <summary>
        /// Columns absent from the list description are skipped. The result comes from
        /// errors.Count, not from the per-column results. So a caller's list that already holds
        /// messages yields false, and a column of an unhandled type, which adds no message, does
        /// not make the result false.
        /// </summary>
        public static bool IsValid(ListValueCollection values, ListData list, List<string> errors)
        {
            foreach (ListColumn col in values.Columns.Items)
            {
                if (list.ContainsColumn(col.Name))
                {
                    ListColumnBase descCol = list.GetColumn(col.Name);

                    IsValid(values[col], descCol.Type, errors);
                }
            }

            return errors.Count == 0;
        }

        public static bool IsValid(object obj, SQLColumnType type, List<string> errors)
        {
            // Null and empty text return before any type check, so blank values are never rejected
            // here.
            if (obj == null)
            {
                return true;
            }

            string value = obj.ToString();

            if (string.IsNullOrEmpty(value))
            {
                return true;
            }

            // Types other than the six below return false without adding a message.
            if (type == SQLColumnType.Boolean)
            {
                return IsValidBool(value, errors);
            }
            else if (type == SQLColumnType.DateTime)
            {
                return IsValidDateTime(value, errors);
            }
            else if (type == SQLColumnType.Float)
            {
                return IsValidFloat(value, errors);
            }
            else if (type == SQLColumnType.Int)
            {
                return IsValidInt(value, errors);
            }
            else if (type == SQLColumnType.NvarcharMax_255)
            {
                return IsValidString(value, errors);
            }
            else if (type == SQLColumnType.Text)
            {
                return IsValidText(value, errors);
            }
            else
            {
                return false;
            }
        }

        public static bool IsValidBool(string obj, List<string> errors)
        {
            bool value;
            // Boolean.TryParse accepts only the words true or false, in any case and with
            // surrounding spaces; "1" or "yes" fail.
            bool result = Boolean.TryParse(obj, out value);

            if (!result)
            {
                string error = string.Format("Значение '{0}' введено не верно.", obj);
                errors.Add(error);
            }

            return result;
        }

        public static bool IsValidDateTime(string obj, List<string> errors)
        {
            DateTime value;
            // Parsing follows the current culture, so the same text can pass on one server and
            // fail on another.
            bool result = DateTime.TryParse(obj, out value);

            if (!result)
            {
                string error = string.Format("Значение '{0}' введено не верно.", obj);
                errors.Add(error);
            }

            return result;
        }

        public static bool IsValidFloat(string obj, List<string> errors)
        {
            float value;
            // The decimal separator comes from the current culture, so "1,5" and "1.5" are not
            // treated alike everywhere.
            bool result = float.TryParse(obj, out value);

            if (!result)
            {
                string error = string.Format("Значение '{0}' введено не верно.", obj);
                errors.Add(error);
            }

            return result;
        }

        public static bool IsValidInt(string obj, List<string> errors)
        {
            int value;
            // Values outside the Int32 range fail, e.g. "2147483648"; a fractional value such as
            // "3.0" also fails.
            bool result = Int32.TryParse(obj, out value);

            if (!result)
            {
                string error = string.Format("Значение '{0}' введено не верно.", obj);
                errors.Add(error);
            }

            return result;
        }

        public static bool IsValidString(string obj, List<string> errors)
        {
            // The limit is inclusive: a string exactly STRING_MAX_LENGTH characters long passes.
            bool result = obj.Length <= GARNOLIA.DataBase.AllDataColumns.STRING_MAX_LENGTH;

            if (!result)
            {
                
                string error = string.Format("Максимальное число символов в строке '{0}' больше максимального '{1}'.", obj, DataBase.AllDataColumns.STRING_MAX_LENGTH);
                errors.Add(error);
            }

            return result;
        }

        public static bool IsValidText(string obj, List<string> errors)
        {
            bool result = obj.Length <= GARNOLIA.DataBase.AllDataColumns.TEXT_MAX_LENGTH;

            if (!result)
            {
                // Unlike the string check, this message leaves out the value itself and gives only
                // the limit.
                string error = string.Format("Максимальное число символов в тексте больше максимального '{0}'.", DataBase.AllDataColumns.TEXT_MAX_LENGTH);
                errors.Add(error);
            }

            return result;
        }
    }
}
