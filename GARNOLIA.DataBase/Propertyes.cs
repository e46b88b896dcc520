using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace GARNOLIA.DataBase
{
    /// <summary>
    /// Работа с полями типа
    /// </summary>
    public class Propertyes
    {
        /// <summary>
        /// Тип атрибута
        /// </summary>
        private readonly static Type _AllDataItemAttribute = typeof(AllDataItemAttribute);

        /// <summary>
        /// Получает все свойства заданого типа
        /// </summary>
        /// <param name="type">тип, для которого нужны свойства</param>
        /// <returns>Свойства</returns>
        public static PropertyInfo[] GetPropertyes(Type type)
        {
            return type.GetProperties();
        }

        /// <summary>
        /// Получает свойства заданого типа, без базовых классов
        /// </summary>
        /// <param name="type">тип, для которого нужны свойства</param>
        /// <returns>Свойства</returns>
        public static PropertyInfo[] GetPropertyesNoBase(Type type)
        {
            return type.GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance);
        }

        /// <summary>
        /// Возвращает свойства с соотвествующими атрибутами
        /// </summary>
        /// <param name="type">Тип для которго нужно проверить</param>
        /// <returns>Свойства с соотвттсвующими атрибутами</returns>
        public static PropertyInfo[] GetAllDataItemPropertyes(Type type)
        {
            PropertyInfo[] allPropertyes = GetPropertyes(type);
            return GetPropertyesWithAttribute(allPropertyes, _AllDataItemAttribute);
        }

        /// <summary>
        /// Возвращает свойства с соотвествующими атрибутами, без базовых
        /// </summary>
        /// <param name="type">Тип для которго нужно проверить</param>
        /// <returns>Свойства с соотвттсвующими атрибутами</returns>
        public static PropertyInfo[] GetAllDataItemPropertyesNoBase(Type type)
        {
            PropertyInfo[] allPropertyes = GetPropertyesNoBase(type);
            return GetPropertyesWithAttribute(allPropertyes, _AllDataItemAttribute);
        }

        /// <summary>
        /// Возвращает свойства с соотвествующими атрибутами
        /// </summary>
        /// <param name="allPropertyes">Набор свойст</param>
        /// <param name="attrType">Тип атрибута</param>
        /// <returns>Свойства с соотвттсвующими атрибутами</returns>
        public static PropertyInfo[] GetPropertyesWithAttribute(PropertyInfo[] allPropertyes, Type attrType)
        {
            List<PropertyInfo> result = new List<PropertyInfo>();
            foreach (PropertyInfo property in allPropertyes)
            {
                if(property.IsDefined(attrType,true))
                {
                    result.Add(property);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Получает все атрибуты свойств заданого типа
        /// </summary>
        /// <param name="type">тип, для которого нужны свойства</param>
        /// <returns>Атрибуты свойств</returns>
        public static AllDataItemAttribute[] GetAllDataItemAttributes(Type type)
        {
            PropertyInfo[] allPropertyes = GetPropertyes(type);
            return GetAttributes(allPropertyes);
        }

        /// <summary>
        /// Получает все атрибуты свойств заданого типа, без базовых классов
        /// </summary>
        /// <param name="type">тип, для которого нужны свойства</param>
        /// <returns>Атрибуты свойств</returns>
        public static AllDataItemAttribute[] GetAllDataItemAttributesNoBase(Type type)
        {
            PropertyInfo[] allPropertyes = GetPropertyesNoBase(type);
            return GetAttributes(allPropertyes);
        }

        /// <summary>
        /// Возвращает атрибуты свойств заданного типа
        /// </summary>
        /// <param name="allPropertyes">Набор свойст</param>
        /// <returns>Атрибуты свойств</returns>
        public static AllDataItemAttribute[] GetAttributes(PropertyInfo[] allPropertyes)
        {
            List<AllDataItemAttribute> result = new List<AllDataItemAttribute>();
            foreach (PropertyInfo property in allPropertyes)
            {
                if (property.IsDefined(_AllDataItemAttribute, true))
                {
                    result.Add(property.GetCustomAttribute(_AllDataItemAttribute) as AllDataItemAttribute);
                }
            }

            return result.ToArray();
        }
    }
}
