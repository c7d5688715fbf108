using System;
using System.Globalization;
using System.Reflection;

namespace Serialization
{
    /// <summary>
    /// A stored value for a named field (or property) of a component, applied to an instance by reflection.
    /// </summary>
    [Serializable]
    public class SerializedField
    {
        private const BindingFlags MEMBER_FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public string fieldName;
        public object value;

        /// <summary>
        /// Sets the field or property named fieldName of instance (searched up its base types) to the stored value.
        /// </summary>
        public void ApplyValue(object instance)
        {
            if (instance == null || string.IsNullOrEmpty(fieldName))
            {
                return;
            }

            for (Type type = instance.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(fieldName, MEMBER_FLAGS | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    field.SetValue(instance, ConvertValue(field.FieldType));
                    return;
                }

                PropertyInfo property = type.GetProperty(fieldName, MEMBER_FLAGS | BindingFlags.DeclaredOnly);
                if (property != null && property.CanWrite)
                {
                    property.SetValue(instance, ConvertValue(property.PropertyType));
                    return;
                }
            }

            UnityEngine.Debug.LogWarning("SerializedField: " + instance.GetType().Name + " has no field " + fieldName);
        }

        private object ConvertValue(Type targetType)
        {
            if (value == null || targetType.IsInstanceOfType(value))
            {
                return value;
            }
            if (targetType.IsEnum)
            {
                return value is string ? Enum.Parse(targetType, (string)value) : Enum.ToObject(targetType, value);
            }
            return Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
        }
    }
}
