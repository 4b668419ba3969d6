/*
 * Looks up, by reflection, the overloads of Serializer and Jsonlization that handle one value
 * type, and reads or writes an object's members by name. Enum types are replaced by their
 * underlying integer type before an overload is sought, so every enum goes through the integer
 * overload of matching width. The method lookups throw SerializationException when nothing matches
 * instead of returning null. The field and property lookups return null, leaving the choice to
 * GetField and SetField, which try a field first and then a property.
 */
namespace Bralefen.Serialization.Detail
{
    using System;
    using System.Reflection;

    internal static class ReflectionHelper
    {
        /// <summary>
        /// 取得序列化方法
        /// </summary>
        public static MethodInfo GetSerializationMethod(string methodName)
        {
            // Only non-public static methods of Serializer are searched, which is how private
            // generic helpers are reached before MakeGenericMethod closes them. If more than one
            // such method has this name, GetMethod throws AmbiguousMatchException instead of
            // returning one.
            MethodInfo methodInfo = typeof(Serializer).GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Static);
            if (methodInfo == null)
            {
                string message = string.Format("[SerializationException] 找不到方法 {0}", methodName);
                throw new SerializationException(message);
            }

            return methodInfo;
        }

        /// <summary>
        /// 取得序列化方法
        /// </summary>
        public static MethodInfo GetSerializationMethod(Type type, string methodName, bool isReference)
        {
            if (type.IsEnum)
            {
                type = Enum.GetUnderlyingType(type);
            }
            // Readers take the value as a ref parameter, so the by-ref form is needed to match
            // them. For example, an enum backed by int with isReference true is looked up as
            // System.Int32&, and that name also appears in the error message.
            type = isReference ? type.MakeByRefType() : type;
            // Without binding flags only public methods are considered, and the signature sought
            // is (Stream, type).
            MethodInfo methodInfo = typeof(Serializer).GetMethod(methodName, new Type[] { typeof(System.IO.Stream), type });
            if (methodInfo == null)
            {
                string message = string.Format("[SerializationException] 找不到方法 {0}<{1}>", methodName, type.ToString());
                throw new SerializationException(message);
            }

            return methodInfo;
        }

        /// <summary>
        /// 取得序列化方法
        /// </summary>
        public static MethodInfo GetJsonlizationMethod(string methodName)
        {
            // This is the same lookup as for Serializer but on Jsonlization, used to reach the
            // private JsonlizeList and DejsonlizeList before they are closed over an element type.
            MethodInfo methodInfo = typeof(Jsonlization).GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Static);
            if (methodInfo == null)
            {
                string message = string.Format("[SerializationException] 找不到方法 {0}", methodName);
                throw new SerializationException(message);
            }

            return methodInfo;
        }

        /// <summary>
        /// 取得序列化方法
        /// </summary>
        public static MethodInfo GetJsonlizationMethod(Type type, string methodName)
        {
            if (type.IsEnum)
            {
                type = Enum.GetUnderlyingType(type);
            }
            // Writers are matched by the signature (JSONObject, string key, value), and only
            // public methods are seen.
            MethodInfo methodInfo = typeof(Jsonlization).GetMethod(methodName, new Type[] { typeof(JSONObject), typeof(string), type });
            if (methodInfo == null)
            {
                string message = string.Format("[SerializationException] 找不到方法 {0}<{1}>", methodName, type.ToString());
                throw new SerializationException(message);
            }

            return methodInfo;
        }

        /// <summary>
        /// 取得序列化方法
        /// </summary>
        public static MethodInfo GetDejsonlizationMethod(Type type, string methodName)
        {
            if (type.IsEnum)
            {
                type = Enum.GetUnderlyingType(type);
            }
            // Readers are matched by (JSONObject, ref value), so the by-ref form of the type is
            // always used here.
            MethodInfo methodInfo = typeof(Jsonlization).GetMethod(methodName, new Type[] { typeof(JSONObject), type.MakeByRefType() });
            if (methodInfo == null)
            {
                string message = string.Format("[SerializationException] 找不到方法 {0}<{1}>", methodName, type.ToString());
                throw new SerializationException(message);
            }

            return methodInfo;
        }

        /// <summary>
        /// 取得成员字段資訊
        /// </summary>
        public static FieldInfo GetFieldInfo(Type type, string memberName)
        {
            // Only instance members are searched, public or not. A private field declared on a
            // base class is not found through a derived type, and null is returned when there is
            // no match.
            BindingFlags bindingAttr = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
            return type.GetField(memberName, bindingAttr);
        }

        /// <summary>
        /// 取得成员屬性資訊
        /// </summary>
        public static PropertyInfo GetPropertyInfo(Type type, string memberName)
        {
            BindingFlags bindingAttr = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
            return type.GetProperty(memberName, bindingAttr);
        }

        /// <summary>
        /// 取得成员值
        /// </summary>
        public static object GetField<T>(T target, string memberName)
        {
            // The runtime type of target is used, not T, so members of a derived class are found
            // even when T is an interface or base type. A null target throws
            // NullReferenceException here.
            FieldInfo fieldInfo = GetFieldInfo(target.GetType(), memberName);
            if (fieldInfo != null)
            {
                return fieldInfo.GetValue(target);
            }

            PropertyInfo propertyInfo = GetPropertyInfo(target.GetType(), memberName);
            if (propertyInfo != null)
            {
                return propertyInfo.GetValue(target, null);
            }

            string message = string.Format("[SerializationException] {0} 沒有成員 {1}", target.GetType().ToString(), memberName);
            throw new SerializationException(message);
        }

        /// <summary>
        /// 設定成員值
        /// </summary>
        public static void SetField<T>(T target, string memberName, object value)
        {
            FieldInfo fieldInfo = GetFieldInfo(target.GetType(), memberName);
            if (fieldInfo != null)
            {
                fieldInfo.SetValue(target, value);
                return;
            }

            PropertyInfo propertyInfo = GetPropertyInfo(target.GetType(), memberName);
            if (propertyInfo != null)
            {
                propertyInfo.SetValue(target, value, null);
                return;
            }

            string message = string.Format("[SerializationException] {0} 沒有成員 {1}", target.GetType().ToString(), memberName);
            throw new SerializationException(message);
        }


    }
}
