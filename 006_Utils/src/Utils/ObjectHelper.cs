using RapidObjectModelOnClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Utils
{
    public static class ObjectHelper
    {
        public static List<RapidObjectProperties> GetAllPrimitiveProperties(object obj, string originalClassName)
        {
            try
            {
                PropertyInfo[] primitiveProperties =
                (from c in obj.GetType().GetProperties()
                 select c).ToArray();

                List<RapidObjectProperties> rEstimatorProperties = new List<RapidObjectProperties>();

                foreach (PropertyInfo cPrimitiveProperty in primitiveProperties)
                {
                    if (cPrimitiveProperty.GetValue(obj, null) != null)
                    {
                        if ((cPrimitiveProperty.CanRead && cPrimitiveProperty.PropertyType.IsPrimitive) ||
                            (cPrimitiveProperty.CanRead && cPrimitiveProperty.PropertyType.IsPublic && cPrimitiveProperty.PropertyType == typeof(string)))
                        {
                            rEstimatorProperties.Add(new RapidObjectProperties
                            {
                                OriginalClassName = originalClassName,
                                PropertyName = cPrimitiveProperty.Name,
                                PropertyType = cPrimitiveProperty.PropertyType.FullName,
                                PropertyValue = cPrimitiveProperty.GetValue(obj, null).ToString()
                            });
                        }
                    }
                }

                return rEstimatorProperties;
            }
            catch (Exception ex)
            {
                ixremexLogger.Write(ex, LoggerType.BLL);
                throw;
            }

        }

        public static void SetPropertyValue(object obj, string propName, object value)
        {
            var prop = obj.GetType().GetProperty(propName);
            prop.SetValue(obj, Convert.ChangeType(value, prop.PropertyType), null);
        }
    }
}
