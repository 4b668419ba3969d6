/*
 * Turns objects into JSON text and fills existing objects back from JSON, with a JSONObject tree
 * in between. Writing and reading dispatch on a value's runtime type: a List`1 goes to a private
 * generic list helper, and any other type goes through ReflectionHelper to the public overload for
 * that type, with enums using their integer overload. A Jsonlizable describes itself by filling a
 * JsonlizationInfo queue in GetObjectData, and each queued member is read or written by reflection
 * and recursed into by the same dispatch. Reading never creates the root: the caller's instance
 * decides how the JSON is read.
 */
namespace Bralefen.Serialization
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Reflection;
    using Bralefen.Serialization.Detail;

    public class Jsonlization
    {
        /// <summary>
        /// 序列化Jsonlizable類別
        /// </summary>
        public static string Jsonlize(Jsonlizable value)
        {
            JSONObject jsonObject = new JSONObject();
            // Overload resolution picks the non-generic Jsonlizable overload here, which adds the
            // object as the only element of the unnamed wrapper.
            Jsonlize(jsonObject, string.Empty, value);

            string str = jsonObject.print();

            // The first and last character of the wrapper's printed text are dropped, so only the
            // text of its single element is returned.
            return str.Substring(1, str.Length - 2);
        }

        /// <summary>
        /// 序列化Jsonlizable類別
        /// </summary>
        public static void Jsonlize<T>(JSONObject jsonObject, string name, T value)
        {
            // A null value is written as a JSON null.
            if (null == value)
            {
                // An empty name marks an array element, which is appended without a key. Every
                // writer overload below follows this same convention.
                if (name.Length == 0)
                {
                    jsonObject.Add(new JSONObject());
                }
                else
                {
                    jsonObject.AddField(name, new JSONObject());
                }
                return;
            }

            Type type = value.GetType();

            // The match uses the type's short name only, so any generic type named List`1 takes
            // this path, and its element type closes the private JsonlizeList.
            if ("List`1" == type.Name)
            {
                Type argument = type.GetGenericArguments()[0];
                MethodInfo method = ReflectionHelper.GetJsonlizationMethod("JsonlizeList");
                method = method.MakeGenericMethod(argument);
                object[] parameters = new object[] { jsonObject, name, value };
                method.Invoke(null, parameters);
            }
            else
            {
                // Finds the public overload taking (JSONObject, string, runtime type). If none
                // matches, SerializationException is thrown before anything is written.
                MethodInfo method = ReflectionHelper.GetJsonlizationMethod(type, "Jsonlize");

                // An enum value is passed as it is, boxed, to the method found for its underlying type.
                object[] parameters = new object[] { jsonObject, name, value };
                method.Invoke(null, parameters);
            }
        }

        public static void Jsonlize(JSONObject jsonObject, string name, sbyte value)
        {
            // sbyte, short, byte and ushort all fit in int, so they are widened and written by the
            // int overload without loss.
            Jsonlize(jsonObject, name, (int)value);
        }

        public static void Jsonlize(JSONObject jsonObject, string name, short value)
        {
            Jsonlize(jsonObject, name, (int)value);
        }

        public static void Jsonlize(JSONObject jsonObject, string name, int value)
        {
            if (name.Length == 0)
            {
                jsonObject.AddField(value);
            }
            else
            {
                jsonObject.AddField(name, value);
            }
        }

        public static void Jsonlize(JSONObject jsonObject, string name, byte value)
        {
            Jsonlize(jsonObject, name, (int)value);
        }

        public static void Jsonlize(JSONObject jsonObject, string name, ushort value)
        {
            Jsonlize(jsonObject, name, (int)value);
        }

        public static void Jsonlize(JSONObject jsonObject, string name, uint value)
        {
            // Written as a number object of its own, so values above int.MaxValue keep their value.
            JSONObject number = new JSONObject(JSONObject.Type.NUMBER) { n = value };
            if (name.Length == 0)
            {
                jsonObject.Add(number);
            }
            else
            {
                jsonObject.AddField(name, number);
            }
        }

        public static void Jsonlize(JSONObject jsonObject, string name, float value)
        {
            if (name.Length == 0)
            {
                jsonObject.AddField(value);
            }
            else
            {
                jsonObject.AddField(name, value);
            }
        }

        public static void Jsonlize(JSONObject jsonObject, string name, double value)
        {
            // A double is narrowed to float before writing, so only float precision is kept, and
            // digits beyond about seven significant places are rounded.
            Jsonlize(jsonObject, name, (float)value);
        }

        public static void Jsonlize(JSONObject jsonObject, string name, bool value)
        {
            if (name.Length == 0)
            {
                jsonObject.AddField(value);
            }
            else
            {
                jsonObject.AddField(name, value);
            }
        }

        public static void Jsonlize(JSONObject jsonObject, string name, string value)
        {
            if (name.Length == 0)
            {
                jsonObject.Add(new JSONObject(JSONObject.Type.STRING) { str = value });
            }
            else
            {
                jsonObject.AddField(name, value);
            }
        }

        public static void Jsonlize(JSONObject jsonObject, string name, Jsonlizable value)
        {
            JsonlizationInfo info = new JsonlizationInfo();
            // GetObjectData only queues member descriptions; no member value is read until the
            // loop below.
            value.GetObjectData(info);

            JSONObject newJsonObject = new JSONObject(JSONObject.Type.OBJECT);

            // The object node is attached to its parent before its members are written, so they
            // are added into a node already in the tree.
            if (name.Length == 0)
            {
                jsonObject.Add(newJsonObject);
            }
            else
            {
                jsonObject.AddField(name, newJsonObject);
            }

            JsonlizationInfoPair pair = null;
            while (info.TakeValue(out pair))
            {
                // Each member is read by name from the runtime object, converted to its declared
                // type and written under its JSON name. Because convertedValue is object, the
                // generic overload dispatches again on its runtime type, and a null reference
                // member reaches it as null and is written as JSON null.
                object convertedValue = Convert.ChangeType(ReflectionHelper.GetField(value, pair.name), pair.type);
                Jsonlize(newJsonObject, pair.jsonName, convertedValue);
            }
        }

        /// <summary>
        /// This method is private, so it is reached only by reflection from the generic writer.
        /// Each element is written with an empty name, so elements are appended to the array in
        /// list order, and nested lists recurse the same way.
        /// </summary>
        private static void JsonlizeList<T>(JSONObject jsonObject, string name, List<T> values)
        {
            JSONObject arrayObject = new JSONObject(JSONObject.Type.ARRAY);
            // A list that is itself an array element is added without a key.
            if (name.Length == 0)
            {
                jsonObject.Add(arrayObject);
            }
            else
            {
                jsonObject.AddField(name, arrayObject);
            }
            foreach (T value in values)
            {
                Jsonlize(arrayObject, string.Empty, value);
            }
        }

        /// <summary>
        /// 取消序列化指定範例
        /// </summary>
        public static void Dejsonlize<T>(string jsonString, ref T value)
        {
            // The string is parsed whole first. value must already be a non-null instance, because
            // its runtime type, not T, selects how the JSON is read.
            JSONObject jsonObject = new JSONObject(jsonString);

            if (value is Jsonlizable)
            {
                // Copying into a Jsonlizable variable selects the public Jsonlizable overload,
                // whose members are then set on the object temp refers to.
                Jsonlizable temp = value as Jsonlizable;
                Dejsonlize(jsonObject, ref temp);
            }
            else
            {
                Dejsonlize(jsonObject, ref value);
            }
        }

        /// <summary>
        /// 取消序列化Jsonlizable類別
        /// </summary>
        private static void Dejsonlize<T>(JSONObject jsonObject, ref T value)
        {
            try
            {
                Type type = value.GetType();

                if ("List`1" == type.Name)
                {
                    // The existing list is passed in and items are appended to it. parameters[1]
                    // is read back afterwards because Invoke copies ref arguments into the
                    // argument array.
                    Type argument = type.GetGenericArguments()[0];
                    MethodInfo method = ReflectionHelper.GetJsonlizationMethod("DejsonlizeList");
                    method = method.MakeGenericMethod(argument);
                    object[] parameters = new object[] { jsonObject, value };
                    method.Invoke(null, parameters);

                    value = (T)parameters[1];
                }
                else
                {
                    MethodInfo method = ReflectionHelper.GetDejsonlizationMethod(type, "Dejsonlize");

                    //唯有Enum需要先轉換成內建型態，才能被反射
                    object newValue = type.IsEnum ? Activator.CreateInstance(Enum.GetUnderlyingType(type)) : value;

                    // Invoke stores the value produced through the ref parameter back into
                    // parameters[1], which is then cast to T.
                    object[] parameters = new object[] { jsonObject, newValue };
                    method.Invoke(null, parameters);

                    value = (T)parameters[1];
                }
            }
            catch (TargetInvocationException ex)
            {
                // Invoke wraps whatever the called overload throws in TargetInvocationException. A
                // SerializationException is unwrapped so callers see the same type as from a
                // failed lookup, and any other exception is rethrown still wrapped.
                if (ex.InnerException is SerializationException)
                {
                    throw ex.InnerException as SerializationException;
                }

                throw;
            }
        }

        public static void Dejsonlize(JSONObject jsonObject, ref sbyte value)
        {
            // The integer readers cast the stored number, which drops any fractional part toward
            // zero; for example, 2.9 is read into an int as 2.
            value = (sbyte)jsonObject.n;
        }

        public static void Dejsonlize(JSONObject jsonObject, ref short value)
        {
            value = (short)jsonObject.n;
        }

        public static void Dejsonlize(JSONObject jsonObject, ref int value)
        {
            value = (int)jsonObject.n;
        }

        public static void Dejsonlize(JSONObject jsonObject, ref byte value)
        {
            value = (byte)jsonObject.n;
        }

        public static void Dejsonlize(JSONObject jsonObject, ref ushort value)
        {
            value = (ushort)jsonObject.n;
        }

        public static void Dejsonlize(JSONObject jsonObject, ref uint value)
        {
            value = (uint)jsonObject.n;
        }

        public static void Dejsonlize(JSONObject jsonObject, ref float value)
        {
            value = (float)jsonObject.n;
        }

        public static void Dejsonlize(JSONObject jsonObject, ref double value)
        {
            value = jsonObject.n;
        }

        public static void Dejsonlize(JSONObject jsonObject, ref bool value)
        {
            value = jsonObject.b;
        }

        public static void Dejsonlize(JSONObject jsonObject, ref string value)
        {
            value = jsonObject.str;
        }

        public static void Dejsonlize(JSONObject jsonObject, ref Jsonlizable value)
        {
            JsonlizationInfo info = new JsonlizationInfo();
            // Members are described by the same GetObjectData queue used when writing, so the
            // member list and JSON keys match on both sides.
            value.GetObjectData(info);

            JsonlizationInfoPair pair = null;
            while (info.TakeValue(out pair))
            {
                // A key missing from the JSON leaves that member at its current value.
                JSONObject jsonField = jsonObject[pair.jsonName];
                if (jsonField != null)
                {
                    object convertedValue = Convert.ChangeType(ReflectionHelper.GetField(value, pair.name), pair.type);
                    // convertedValue is object, so the runtime type of the current member value
                    // decides which overload runs; a null member is first built from its declared
                    // type.
                    if (null == convertedValue)
                    {
                        // string is special-cased with string.Empty because
                        // Activator.CreateInstance needs a parameterless constructor, which string
                        // lacks.
                        convertedValue = (typeof(string) == pair.type) ? string.Empty : Activator.CreateInstance(pair.type);
                    }
                    Dejsonlize(jsonField, ref convertedValue);
                    // The value read is written back by name, trying a field before a property.
                    ReflectionHelper.SetField(value, pair.name, convertedValue);
                }
            }
        }

        private static void DejsonlizeList<T>(JSONObject jsonObject, ref List<T> values)
        {
            // Items are appended after any already in values, since the list is not cleared first.
            foreach (JSONObject child in jsonObject.list)
            {
                // Each element starts as a new T from its parameterless constructor, giving the
                // dispatch a runtime type with which to pick the reader.
                T newValue = (T)Activator.CreateInstance(typeof(T));

                //展開ArrayList值
                Dejsonlize(child, ref newValue);

                values.Add(newValue);
            }
        }

        /// <summary>
        /// Works like the string-based Dejsonlize but starts from an already parsed node. It
        /// returns false and leaves obj unchanged when the node is absent, and returns true once
        /// the node exists and has been read.
        /// </summary>
        public static bool SimpleDejsonlize<T>(JSONObject jsonObject, string queryString, ref T obj)
        {
            JSONObject nodeValue = jsonObject[queryString];

            //若找不到該節點則回傳
            if (nodeValue == null)
            {
                return false;
            }

            if (obj is Jsonlizable)
            {
                Jsonlizable jsonObj = obj as Jsonlizable;
                Dejsonlize(nodeValue, ref jsonObj);
            }
            else
            {
                Dejsonlize(nodeValue, ref obj);
            }

            return true;
        }
    }
}
