/*
 * Reflection helpers: one snapshots an object's non-null primitive and string properties as
 * records of name, type name and value text, and the other sets a property by name after
 * converting the value to that property's type.
 */
using RapidObjectModelOnClient;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Utils
{
    public static class ObjectHelper
    {
        public static List<RapidObjectProperties> GetAllPrimitiveProperties(object obj, string originalClassName)
        {
            try
            {
                PropertyInfo[] properties = obj.GetType().GetProperties();

                List<RapidObjectProperties> primitiveProperties = new List<RapidObjectProperties>();

                foreach (PropertyInfo property in properties)
                {
                    if (property.GetValue(obj, null) != null)
                    {
                        // IsPrimitive is false for decimal, DateTime, enums and nullable types, so
                        // those properties are left out; each kept value is stored through
                        // ToString.
                        if ((property.CanRead && property.PropertyType.IsPrimitive) ||
                            (property.CanRead && property.PropertyType.IsPublic && property.PropertyType == typeof(string)))
                        {
                            primitiveProperties.Add(new RapidObjectProperties
                            {
                                OriginalClassName = originalClassName,
                                PropertyName = property.Name,
                                PropertyType = property.PropertyType.FullName,
                                PropertyValue = property.GetValue(obj, null).ToString()
                            });
                        }
                    }
                }

                return primitiveProperties;
            }
            catch (Exception ex)
            {
                ixremexLogger.Write(ex, LoggerType.BLL);
                // The exception is logged under LoggerType.BLL and rethrown unchanged, so callers
                // still see the failure.
                throw;
            }

        }

        public static void SetPropertyValue(object obj, string propName, object value)
        {
            var prop = obj.GetType().GetProperty(propName);
            // Convert.ChangeType turns, for example, the string "42" into an int for an int
            // property; if no public property is named propName, prop is null and this line
            // throws.
            prop.SetValue(obj, Convert.ChangeType(value, prop.PropertyType), null);
        }
    }
}
