/*
 * Reads and writes values to a stream in a compact binary layout with no type tags, so a reader
 * must request the same types in the same order the writer used. Generic Serialize and Deserialize
 * find the typed overload for a value's runtime type through reflection. Object types send each
 * field back through that dispatch, in the order SerializationInfo.TakeValue yields them. Strings
 * pass through EncodeString and DecodeString, which need the static stringEncoding set first.
 * GtSerializable objects add padding based on the stream's absolute position, so both sides must
 * start them at the same position modulo 4.
 */
namespace Bralefen.Serialization
{
    using System;
    using System.IO;
    using System.Text;
    using System.Reflection;
    using System.Linq.Expressions;
    using System.Collections;
    using System.Collections.Generic;
    using Bralefen.Serialization.Detail;

    public static class Serializer
    {
        /// <summary>
        /// Upper bound for AdjustGtAlignment: fields are aligned to at most a 4-byte boundary, and
        /// SizeOfType never reports more than 4 bytes.
        /// </summary>
        private const int MAX_ALIGNMENT = 4;

        /* 設定預設的 string 編碼 */
        private static SerializationStringEncoding s_defaultStringEncoding = SerializationStringEncoding.NONE;

        #region Serialize

        /// <summary>
        /// Entry point for any non-string value. A List goes to SerializeList for its element type,
        /// which writes an Int16 count first. Every other type goes to the matching Serialize
        /// overload that ReflectionHelper finds. Strings are rejected because they need a
        /// StringType. A List&lt;string&gt; passed here carries StringType.NONE, which EncodeString
        /// rejects.
        /// </summary>
        public static void Serialize<T>(Stream stream, T value)
        {
            CheckValueIsNotNull(value);
            CheckValueIsNotString(value);

            Type type = value.GetType();
            try
            {
                // Matches on the simple type name, so any generic type named List`1 takes this
                // branch.
                if ("List`1" == type.Name)
                {
                    Type elementType = type.GetGenericArguments()[0];
                    MethodInfo method = ReflectionHelper.GetSerializationMethod("SerializeList");
                    method = method.MakeGenericMethod(new Type[] { elementType });
                    object[] parameters = { stream, value, StringType.NONE };
                    method.Invoke(null, parameters);
                }
                else
                {
                    MethodInfo method = ReflectionHelper.GetSerializationMethod(type, "Serialize", false);
                    // Enums are converted to their underlying numeric type so the numeric overload
                    // receives them; an int-based enum writes 4 bytes.
                    object obj_value = (type.IsEnum) ? Convert.ChangeType(value, Enum.GetUnderlyingType(type)) : (object)value;
                    object[] parameters = { stream, obj_value };
                    method.Invoke(null, parameters);
                }
            }
            catch (TargetInvocationException ex)
            {
                // Method.Invoke wraps exceptions thrown by the target. A SerializationException is
                // unwrapped so callers can catch it directly; anything else propagates still
                // wrapped.
                if (ex.InnerException is SerializationException)
                {
                    throw (ex.InnerException as SerializationException);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Each primitive overload writes little-endian bytes through a BinaryWriter that is never
        /// disposed, so the caller's stream stays open. sbyte, byte and bool take 1 byte; short and
        /// ushort take 2; int, uint and float take 4; double takes 8.
        /// </summary>
        public static void Serialize(Stream stream, sbyte value)
        {
            CheckValueIsNotNull(value);

            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(value);
        }

        public static void Serialize(Stream stream, short value)
        {
            CheckValueIsNotNull(value);

            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(value);
        }

        public static void Serialize(Stream stream, int value)
        {
            CheckValueIsNotNull(value);

            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(value);
        }

        public static void Serialize(Stream stream, byte value)
        {
            CheckValueIsNotNull(value);

            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(value);
        }

        public static void Serialize(Stream stream, ushort value)
        {
            CheckValueIsNotNull(value);

            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(value);
        }

        public static void Serialize(Stream stream, uint value)
        {
            CheckValueIsNotNull(value);

            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(value);
        }

        public static void Serialize(Stream stream, float value)
        {
            CheckValueIsNotNull(value);

            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(value);
        }

        public static void Serialize(Stream stream, double value)
        {
            CheckValueIsNotNull(value);

            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(value);
        }

        public static void Serialize(Stream stream, bool value)
        {
            CheckValueIsNotNull(value);

            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(value);
        }

        /// <summary>
        /// Writes an Int16 length prefix followed by the encoded bytes. For WIDE the prefix is the
        /// character count, which the reader doubles; for every other type it is the byte count.
        /// Lengths above 32767 wrap when cast to short.
        /// </summary>
        public static void Serialize(Stream stream, string value, StringType stringType)
        {
            CheckValueIsNotNull(value);

            // Write variable string length as Int16
            if (stringType != StringType.WIDE)
            {
                // Outside WIDE the prefix counts encoded bytes, so "é" as WIDE_UTF8 writes prefix
                // 2 followed by its 2 UTF-8 bytes.
                short strLength = (short)EncodeString(value, stringType).Length;
                Serializer.Serialize(stream, strLength);
            }
            else
            {
                // UTF-16 uses 2 bytes per char, so "ab" writes prefix 2 followed by 4 bytes.
                short strLength = (short)value.Length;
                Serializer.Serialize(stream, strLength);
            }
            
            // Write string value
            SerializeString(stream, value, stringType);
        }

        /// <summary>
        /// Writes only the encoded bytes, with no length prefix or padding; the reading overload
        /// learns the size from the length of the array it is given.
        /// </summary>
        public static void Serialize(Stream stream, char[] value, StringType stringType)
        {
            CheckValueIsNotNull(value);
            SerializeString(stream, new string(value), stringType);
        }

        /// <summary>
        /// Fixed-width field. The encoded string must fit in length bytes, and the rest is padded
        /// with zero bytes up to length bytes, the width the reader takes, so for example "ab"
        /// with length 5 under CHAR_ARRAY writes 2 bytes of text and 3 zero bytes.
        /// </summary>
        public static void Serialize(Stream stream, string value, StringType stringType, short length)
        {
            CheckValueIsNotNull(value);
            // The check counts encoded bytes, so under WIDE each char counts twice: "abc" needs a
            // length of 6 or more.
            CheckStringLength(EncodeString(value, stringType).Length, length);
            // Bytes written are measured through Position, so the stream must support reading its
            // position.
            long start = stream.Position;
            SerializeString(stream, value, stringType);
            long written = stream.Position - start;

            if (length > written)
            {
                short remain = (short)(length - written);
                byte[] bytes = new byte[remain];
                stream.Write(bytes, 0, remain);
            }
        }

        public static void Serialize<T>(Stream stream, T[] values)
        {
            SerializeArray(stream, values, StringType.NONE);
        }

        public static void Serialize<T>(Stream stream, List<T> values)
        {
            SerializeList(stream, values, StringType.NONE);
        }

        public static void Serialize(Stream stream, string[] values, StringType stringType)
        {
            SerializeArray(stream, values, stringType);
        }

        public static void Serialize(Stream stream, List<string> values, StringType stringType)
        {
            SerializeList(stream, values, stringType);
        }

        /// <summary>
        /// Writes a UInt16 byte count and then the whole buffer. ToArray copies all contents
        /// regardless of the source's Position, and counts above 65535 wrap in the cast.
        /// </summary>
        public static void Serialize(Stream stream, MemoryStream value)
        {
            ushort length = (ushort)value.Length;
            Serializer.Serialize(stream, length);
            BinaryWriter writer = new BinaryWriter(stream);
            byte[] byteValue = value.ToArray();
            writer.Write(byteValue);
        }

        /// <summary>
        /// Writes 7 bytes: a UInt16 year, then month, day, hour, minute and second at one byte
        /// each. Milliseconds and Kind are not stored.
        /// </summary>
        public static void Serialize(Stream stream, DateTime value)
        {
            CheckValueIsNotNull(value);
            BinaryWriter writer = new BinaryWriter(stream);
            DateTime srcValue = value;
            // Deserialize does not reverse this shift, so a MinValue round trip comes back with
            // year 1400 instead of 1.
            if (DateTime.MinValue == value)
            {
                // shift DateTime.MinValue forward by 1399 years
                srcValue = srcValue.AddYears(1399);
            }
            // write year, month, day, hour, minute and second as separate fields
            writer.Write((ushort)srcValue.Year);
            writer.Write((byte)srcValue.Month);
            writer.Write((byte)srcValue.Day);
            writer.Write((byte)srcValue.Hour);
            writer.Write((byte)srcValue.Minute);
            writer.Write((byte)srcValue.Second);
        }

        /// <summary>
        /// Writes each member GetObjectData registers, in TakeValue order, with no per-field tags.
        /// Array fields are written element by element without a count, so the reader must already
        /// hold an array of the same length. List fields get an Int16 count first. Any other field
        /// goes through SerializeValue.
        /// </summary>
        public static void Serialize(Stream stream, Serializable value)
        {
            CheckValueIsNotNull(value);

            SerializationInfo info = new SerializationInfo();
            value.GetObjectData(info);

            SerializationInfoPair pair;
            while (info.TakeValue(out pair))
            {
                Type type = pair.type;
                if (type.IsArray)
                {
                    SerializeArrayField(stream, pair, value);
                }
                else if ("List`1" == type.Name)
                {
                    SerializeListField(stream, pair, value);
                }
                else
                {
                    SerializeField(stream, pair, value);
                }
            }
        }

        /// <summary>
        /// Walks the fields the same way as the Serializable overload, but in a fixed layout:
        /// strings use the fixed-width overload with pair.length, and every non-string field and
        /// array element is padded by AdjustGtAlignment first.
        /// </summary>
        public static void Serialize(Stream stream, GtSerializable value)
        {
            CheckValueIsNotNull(value);

            SerializationInfo info = new SerializationInfo();
            value.GetObjectData(info);

            SerializationInfoPair pair;
            while (info.TakeValue(out pair))
            {
                Type type = pair.type;
                if (type.IsArray)
                {
                    SerializeArrayField(stream, pair, value);
                }
                else if (pair.type == typeof(string))
                {
                    // No alignment padding precedes a string, and its width comes from pair.length
                    // rather than from a prefix.
                    string field_data = ReflectionHelper.GetField<GtSerializable>(value, pair.name) as string;
                    Serialize(stream, field_data, pair.stringType, pair.length);
                }
                else
                {
                    SerializeField(stream, pair, value);
                }
            }
        }

        /// <summary>
        /// The object writes itself, so its own Serialize sets the layout and must match its own
        /// Deserialize.
        /// </summary>
        public static void Serialize(Stream stream, CustomizeSerializable value)
        {
            CheckValueIsNotNull(value);
            value.Serialize(stream);
        }

        /// <summary>
        /// Wraps the JSON from Jsonlization under the rootName from GetObjectData, so root "Foo"
        /// and body {"a":1} become {"Foo":{"a":1}}. The result is written as a WIDE_UTF8 string
        /// whose Int16 prefix counts UTF-8 bytes.
        /// </summary>
        public static void JSerialize(Stream stream, Jsonlizable value)
        {
            CheckValueIsNotNull(value);
            string json = Jsonlization.Jsonlize(value);
            JsonlizationInfo info = new JsonlizationInfo();
            value.GetObjectData(info);
            // add json root
            json = @"{""" + info.rootName + @""":" + json + "}";
            Serialize(stream, json, StringType.WIDE_UTF8);
        }

        /// <summary>
        /// No count is written; DeserializeArray depends on being given an array of the same
        /// length.
        /// </summary>
        private static void SerializeArray<T>(Stream stream, T[] values, StringType stringType)
        {
            CheckValueIsNotNull(values);
            foreach (var value in values)
            {
                SerializeValue(stream, value, stringType);
            }
        }

        /// <summary>
        /// Reads the array field by pair.name through reflection and writes each element. For a
        /// GtSerializable owner, each element is aligned on its own, using the element's size.
        /// </summary>
        private static void SerializeArrayField<T>(Stream stream, SerializationInfoPair pair, T value)
        {
            Array fieldData = (Array)ReflectionHelper.GetField(value, pair.name);
            for (int i = 0; i < fieldData.Length; ++i)
            {
                object element = fieldData.GetValue(i);
                if (value is GtSerializable)
                {
                    AdjustGtAlignment(stream, element);
                }
                SerializeValue(stream, element, pair.stringType);
            }
        }

        private static void SerializeList<T>(Stream stream, List<T> values, StringType stringType)
        {
            CheckValueIsNotNull(values);
            // The count is cast to Int16, so lists longer than 32767 wrap.
            short nCount = (short)values.Count;
            Serialize(stream, nCount);
            foreach (var value in values)
            {
                SerializeValue(stream, value, stringType);
            }
        }

        /// <summary>
        /// Writes an Int16 count, then each element. For a GtSerializable owner, a
        /// SerializationException is thrown before anything is written.
        /// </summary>
        private static void SerializeListField<T>(Stream stream, SerializationInfoPair pair, T value)
        {
            IList fieldData = ReflectionHelper.GetField(value, pair.name) as IList;
            short nCount = (short)fieldData.Count;
            if (value is GtSerializable)
            {
                string text = string.Format("[SerializationException] Gt 結構 {0}.{1} 不可以使用 List", value.GetType().ToString(), pair.info);
                throw new SerializationException(text);
            }
            Serialize(stream, nCount);
            for (int i = 0; i < fieldData.Count; ++i)
            {
                object element = fieldData[i];
                if (value is GtSerializable)
                {
                    string text = string.Format("[SerializationException] Gt 結構 {0}.{1} 不可以使用 List", value.GetType().ToString(), pair.info);
                    throw new SerializationException(text);
                }
                SerializeValue(stream, element, pair.stringType);
            }
        }

        private static void SerializeField<T>(Stream stream, SerializationInfoPair pair, T value)
        {
            object fieldData = ReflectionHelper.GetField(value, pair.name);
            if (value is GtSerializable)
            {
                // Padding depends on the field's runtime type, so writer and reader must use
                // identical field types to skip the same bytes.
                AdjustGtAlignment(stream, fieldData);
            }
            SerializeValue(stream, fieldData, pair.stringType);
        }

        /* 使用自訂方式將字串 Encoding 過後寫入 */
        private static void SerializeString(Stream stream, string value, StringType stringType)
        {
            // No length is written here; callers add a prefix or padding themselves.
            byte[] bytes = EncodeString(value, stringType);
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(bytes);
        }

        /// <summary>
        /// Strings need the StringType the caller carries. Any other value goes back through
        /// generic dispatch, which also handles nested objects, enums and lists.
        /// </summary>
        private static void SerializeValue<T>(Stream stream, T value, StringType stringType)
        {
            if (value is string)
            {
                Serializer.Serialize(stream, value as string, stringType);
            }
            else
            {
                Serializer.Serialize<T>(stream, value);
            }
        }
        #endregion

        #region Deserialize
        /// <summary>
        /// Mirrors generic Serialize. The passed value must be non-null because its runtime type
        /// selects the overload. For enums, a zero of the underlying type is read into and then
        /// cast back to T. Invoke writes by-ref results back into the parameters array, which is
        /// why value is reassigned from parameters[1].
        /// </summary>
        public static void Deserialize<T>(Stream stream, ref T value)
        {
            CheckValueIsNotNull(value);
            CheckValueIsNotString(value);
            try
            {
                Type type = value.GetType();
                if ("List`1" == type.Name)
                {
                    Type elementType = type.GetGenericArguments()[0];
                    MethodInfo method = ReflectionHelper.GetSerializationMethod("DeserializeList");
                    method = method.MakeGenericMethod(new Type[] { elementType });
                    object[] parameters = { stream, value, StringType.NONE };
                    method.Invoke(null, parameters);
                    value = (T)parameters[1];
                }
                else
                {
                    MethodInfo method = ReflectionHelper.GetSerializationMethod(type, "Deserialize", true);
                    object obj_value = (type.IsEnum) ? Activator.CreateInstance(Enum.GetUnderlyingType(type)) : (object)value;
                    object[] parameters = { stream, obj_value };
                    method.Invoke(null, parameters);
                    value = (T)parameters[1];
                }
            }
            catch (TargetInvocationException ex)
            {
                if (ex.InnerException is SerializationException)
                {
                    throw (ex.InnerException as SerializationException);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// The incoming primitive is ignored and replaced. Each overload reads the same number of
        /// bytes that the matching Serialize overload wrote.
        /// </summary>
        public static void Deserialize(Stream stream, ref sbyte value)
        {
            CheckValueIsNotNull(value);

            BinaryReader reader = new BinaryReader(stream);
            value = reader.ReadSByte();
        }

        public static void Deserialize(Stream stream, ref short value)
        {
            CheckValueIsNotNull(value);

            BinaryReader reader = new BinaryReader(stream);
            value = reader.ReadInt16();
        }

        public static void Deserialize(Stream stream, ref int value)
        {
            CheckValueIsNotNull(value);

            BinaryReader reader = new BinaryReader(stream);
            value = reader.ReadInt32();
        }

        public static void Deserialize(Stream stream, ref byte value)
        {
            CheckValueIsNotNull(value);

            BinaryReader reader = new BinaryReader(stream);
            value = reader.ReadByte();
        }

        public static void Deserialize(Stream stream, ref ushort value)
        {
            CheckValueIsNotNull(value);

            BinaryReader reader = new BinaryReader(stream);
            value = reader.ReadUInt16();
        }

        public static void Deserialize(Stream stream, ref uint value)
        {
            CheckValueIsNotNull(value);

            BinaryReader reader = new BinaryReader(stream);
            value = reader.ReadUInt32();
        }

        public static void Deserialize(Stream stream, ref float value)
        {
            CheckValueIsNotNull(value);

            BinaryReader reader = new BinaryReader(stream);
            value = reader.ReadSingle();
        }

        public static void Deserialize(Stream stream, ref double value)
        {
            CheckValueIsNotNull(value);

            BinaryReader reader = new BinaryReader(stream);
            value = reader.ReadDouble();
        }

        public static void Deserialize(Stream stream, ref bool value)
        {
            CheckValueIsNotNull(value);

            BinaryReader reader = new BinaryReader(stream);
            value = reader.ReadBoolean();
        }

        /// <summary>
        /// The incoming string must be non-null, but its content is ignored, so passing
        /// string.Empty is enough. The Int16 prefix counts bytes, except under WIDE, where it
        /// counts UTF-16 chars.
        /// </summary>
        public static void Deserialize(Stream stream, ref string value, StringType stringType)
        {
            CheckValueIsNotNull(value);

            // Read variable string length
            short length = 0;
            Deserialize(stream, ref length);
            
            if (StringType.WIDE == stringType)
            {
                // A WIDE prefix of 3 becomes 6 bytes to read.
                length *= 2;
            }
            // Read string value
            DeserializeString(stream, ref value, length, stringType);
        }

        /// <summary>
        /// The length of the array passed in sets how many bytes are read (twice as many for WIDE),
        /// so the caller must pre-size it.
        /// </summary>
        public static void Deserialize(Stream stream, ref char[] value, StringType stringType)
        {
            CheckValueIsNotNull(value);

            short length = (short)value.Length;
            if (StringType.WIDE == stringType)
            {
                length *= 2;
            }
            string result = string.Empty;
            DeserializeString(stream, ref result, length, stringType);
            // value is replaced by a new array holding the decoded chars.
            value = result.ToCharArray();
        }

        /* 這邊只處理 stringType 指定的編碼方式，汰除掉 \0 後的資料 */
        public static void Deserialize(Stream stream, ref string value, StringType stringType, short length)
        {
            CheckValueIsNotNull(value);
            // Reads exactly length bytes, the width the fixed-width writer pads to.
            DeserializeString(stream, ref value, length, stringType);
            // This check counts decoded chars, so under WIDE 6 bytes decode to 3 chars and always
            // pass a length of 6.
            CheckStringLength(value.Length, length);

            /* 把字串結束後的部分拿掉 */
            int end = value.IndexOf('\0');
            // For example, ab followed by three zero chars from a 5-byte field becomes "ab"; with
            // no zero char, the whole text is kept.
            if (end >= 0) {
                value = value.Substring(0, end);
            }
        }


        /// <summary>
        /// values must already have the length to be read; its elements are filled in place.
        /// </summary>
        public static void Deserialize<T>(Stream stream, ref T[] values)
        {
            DeserializeArray(stream, ref values, StringType.NONE);
        }

        public static void Deserialize<T>(Stream stream, ref List<T> values)
        {
            DeserializeList(stream, ref values, StringType.NONE);
        }

        public static void Deserialize(Stream stream, ref string[] values, StringType stringType)
        {
            DeserializeArray(stream, ref values, stringType);
        }

        public static void Deserialize(Stream stream, ref List<string> values, StringType stringType)
        {
            DeserializeList(stream, ref values, stringType);
        }

        /// <summary>
        /// The incoming stream only needs to be non-null; it is replaced by a new MemoryStream over
        /// the bytes read. ReadBytes returns fewer bytes if the source ends early.
        /// </summary>
        public static void Deserialize(Stream stream, ref MemoryStream value)
        {
            CheckValueIsNotNull(value);
            ushort length = 0;
            Deserialize(stream, ref length);
            BinaryReader reader = new BinaryReader(stream);
            byte[] valueBytes = reader.ReadBytes(length);
            value = new MemoryStream(valueBytes);
        }

        public static void Deserialize(Stream stream, ref DateTime value)
        {
            CheckValueIsNotNull(value);
            BinaryReader reader = new BinaryReader(stream);
            ushort year = reader.ReadUInt16();
            byte month = reader.ReadByte();
            byte day = reader.ReadByte();
            byte hour = reader.ReadByte();
            byte minute = reader.ReadByte();
            byte second = reader.ReadByte();
            // The DateTime constructor throws ArgumentOutOfRangeException if any part is out of
            // range, such as month 0.
            value = new DateTime(year, month, day, hour, minute, second);
        }

        /// <summary>
        /// Reads fields in the order Serialize wrote them and stores each back into value by name
        /// through ReflectionHelper. Array fields must already exist at their serialized length;
        /// List fields take their size from the stream.
        /// </summary>
        public static void Deserialize(Stream stream, ref Serializable value)
        {
            CheckValueIsNotNull(value);

            SerializationInfo info = new SerializationInfo();
            value.GetObjectData(info);

            SerializationInfoPair pair;
            while (info.TakeValue(out pair))
            {
                Type type = pair.type;
                if (type.IsArray)
                {
                    DeserializeArrayField(stream, pair, ref value);
                }
                else if ("List`1" == type.Name)
                {
                    DeserializeListField(stream, pair, ref value);
                }
                else
                {
                    DeserializeField(stream, pair, ref value);
                }
            }
        }

        /// <summary>
        /// Mirrors the Gt Serialize overload. Reading must start at the same position modulo 4 as
        /// writing did, so AdjustGtAlignment skips the same padding.
        /// </summary>
        public static void Deserialize(Stream stream, ref GtSerializable value)
        {
            CheckValueIsNotNull(value);

            SerializationInfo info = new SerializationInfo();
            value.GetObjectData(info);

            SerializationInfoPair pair;
            while (info.TakeValue(out pair))
            {
                Type type = pair.type;
                if (type.IsArray)
                {
                    DeserializeArrayField(stream, pair, ref value);
                }
                else if (typeof(string) == pair.type)
                {
                    string data = ReflectionHelper.GetField(value, pair.name) as string;
                    // The current field value only needs to be non-null; the fixed-width reader
                    // replaces it and cuts it at the first zero char.
                    Deserialize(stream, ref data, pair.stringType, pair.length);
                    ReflectionHelper.SetField(value, pair.name, data);
                }
                else
                {
                    DeserializeField(stream, pair, ref value);
                }
            }
        }

        /// <summary>
        /// The object reads itself from the stream.
        /// </summary>
        public static void Deserialize(Stream stream, ref CustomizeSerializable value)
        {
            CheckValueIsNotNull(value);
            value.Deserialize(stream);
        }


        /// <summary>
        /// Reads a WIDE_UTF8 string and strips the root wrapper JSerialize added before passing the
        /// text to Jsonlization. Replace removes every occurrence of the prefix, not just the
        /// first. Remove then cuts from the last closing brace to the end. Traced: {"Foo":{"a":1}}
        /// loses {"Foo": to give {"a":1}}, then the final } is removed, leaving {"a":1}. Without
        /// the prefix, the text passes on unchanged.
        /// </summary>
        public static void JDeserialize(Stream stream, ref Jsonlizable value)
        {
            CheckValueIsNotNull(value);
            string json = string.Empty;
            Deserialize(stream, ref json, StringType.WIDE_UTF8);

            JsonlizationInfo info = new JsonlizationInfo();
            value.GetObjectData(info);
            string text = @"{""" + info.rootName + @""":";
            if (json.IndexOf(text) != -1)
            {
                json = json.Replace(text, string.Empty);
                json = json.Remove(json.LastIndexOf("}"));
            }
            Jsonlization.Dejsonlize(json, ref value);
        }

        /// <summary>
        /// Fills the existing array in place, one element per slot, so its length sets how many
        /// values are read. Elements start as default(T), and DeserializeValue creates any null
        /// reference-type elements.
        /// </summary>
        private static void DeserializeArray<T>(Stream stream, ref T[] values, StringType stringType)
        {
            CheckValueIsNotNull(values);
            for (int i = 0; i < values.Length; ++i)
            {
                T elm = default(T);
                DeserializeValue(stream, ref elm, stringType);
                values[i] = elm;
            }
        }

        /// <summary>
        /// Each element is built fresh from the array's element type, which needs a public
        /// parameterless constructor unless it is string or a value type. The element is then
        /// aligned for GtSerializable owners, read, and stored, and the same array object is set
        /// back into the field.
        /// </summary>
        private static void DeserializeArrayField<T>(Stream stream, SerializationInfoPair pair, ref T value)
        {
            Type type = pair.type;
            Type elmType = type.GetElementType();
            Array fieldData = ReflectionHelper.GetField(value, pair.name) as Array;
            for (int i = 0; i < fieldData.Length; ++i)
            {
                object elm = (typeof(string) == elmType) ? string.Empty : Activator.CreateInstance(elmType);
                if (value is GtSerializable)
                {
                    AdjustGtAlignment(stream, elm);
                }
                DeserializeValue(stream, ref elm, pair.stringType);
                fieldData.SetValue(elm, i);
            }
            ReflectionHelper.SetField(value, pair.name, fieldData);
        }

        /// <summary>
        /// The incoming list only needs to be non-null; it is replaced by a new list of the Int16
        /// count read. A negative count yields an empty list.
        /// </summary>
        private static void DeserializeList<T>(Stream stream, ref List<T> values, StringType stringType)
        {
            CheckValueIsNotNull(values);

            short count = 0;
            Deserialize(stream, ref count);

            values = new List<T>();
            for (int i = 0; i < count; ++i)
            {
                T tmpValue = default(T);
                DeserializeValue(stream, ref tmpValue, stringType);
                values.Add(tmpValue);
            }
        }

        /// <summary>
        /// Unlike DeserializeList, this keeps the field's existing IList instance, so that list
        /// must already be non-null.
        /// </summary>
        private static void DeserializeListField<T>(Stream stream, SerializationInfoPair pair, ref T value)
        {
            CheckValueIsNotNull(value);

            short count = 0;
            string text;
            if (value is GtSerializable)
            {
                text = string.Format("[SerializationException] Gt 結構 {0}.{1} 不可以使用 List", value.GetType().ToString(), pair.info);
                throw new SerializationException(text);
            }
            Deserialize(stream, ref count);
            var type = pair.type;
            var elementType = type.GetGenericArguments()[0];
            IList fieldData = ReflectionHelper.GetField(value, pair.name) as IList;
            for (int i = 0; i < count; ++i)
            {
                // Existing list items are reused and overwritten in place, and the list is grown
                // when the count read exceeds it. Surplus old items are removed after the loop.
                if (i >= fieldData.Count)
                {
                    object elm = (typeof(string) == elementType) ? string.Empty : Activator.CreateInstance(elementType);
                    fieldData.Add(elm);
                }
                object tmpValue = fieldData[i];
                if (value is GtSerializable)
                {
                    text = string.Format("[SerializationException] Gt 結構 {0}.{1} 不可以使用 List", value.GetType().ToString(), pair.info);
                    throw new SerializationException(text);
                }
                DeserializeValue(stream, ref tmpValue, pair.stringType);
                fieldData[i] = tmpValue;
            }
            // Trims leftover items. A negative count read from the stream empties the list here,
            // because the loop above runs zero times.
            while (fieldData.Count > count)
            {
                fieldData.RemoveAt(fieldData.Count - 1);
            }
            ReflectionHelper.SetField(value, pair.name, fieldData);
        }

        private static void DeserializeField<T>(Stream stream, SerializationInfoPair pair, ref T value)
        {
            // The current field value, converted to pair.type, is the template whose runtime type
            // selects both the Deserialize overload and the alignment size.
            object fieldData = Convert.ChangeType(ReflectionHelper.GetField(value, pair.name), pair.type);
            if (value is GtSerializable)
            {
                AdjustGtAlignment(stream, fieldData);
            }
            DeserializeValue(stream, ref fieldData, pair.stringType);
            ReflectionHelper.SetField(value, pair.name, fieldData);
        }

        /* 依照使用自訂方式將字串反 Encoding */
        private static void DeserializeString(Stream stream, ref string value, short length, StringType stringType)
        {
            BinaryReader reader = new BinaryReader(stream);
            byte[] bytes = reader.ReadBytes(length);
            value = DecodeString(bytes, stringType);
        }

        private static void DeserializeValue<T>(Stream stream, ref T value, StringType stringType)
        {
            // The typeof(T) test catches string slots whose value is null. Field values arrive as
            // object, so the is test catches boxed strings.
            if (value is string || typeof(T) == typeof(string))
            {
                string str_value = string.Empty;
                Serializer.Deserialize(stream, ref str_value, stringType);
                value = (T)Convert.ChangeType(str_value, typeof(string));
            }
            else
            {
                // A null reference value gets a new instance through Activator.CreateInstance,
                // which needs a public parameterless constructor. This gives generic Deserialize a
                // non-null value to dispatch on.
                if (null == value)
                {
                    value = (T)Activator.CreateInstance(typeof(T));
                }
                Serializer.Deserialize<T>(stream, ref value);
            }
        }
        #endregion

        #region Helper

        /// <summary>
        /// For a value-type T the comparison is always false, so only null references throw.
        /// </summary>
        private static void CheckValueIsNotNull<T>(T value)
        {
            if (null == value)
            {
                string text = string.Format("[SerializationException] 序列化/反序列化的物件不可以為null (Type: {0})", typeof(T).FullName);
                throw new SerializationException(text);
            }
        }

        private static void CheckValueIsNotString<T>(T value)
        {
            if (value is string)
            {
                string text = string.Format("[SerializationException] 序列化/反序列化字串沒有指定StringType (Type: {0})", typeof(T).FullName);
                throw new SerializationException(text);
            }
        }

        /// <summary>
        /// Equal lengths pass; only a valueLength greater than maxLength throws.
        /// </summary>
        private static void CheckStringLength(int valueLength, int maxLength)
        {
            if (maxLength < valueLength)
            {
                string text = "[SerializationException] 字串長度過長!";
                throw new SerializationException(text);
            }
        }

        /// <summary>
        /// Skips padding so that a field of SizeOfType bytes lies within one aligned block of the
        /// smallest power of two up to 4 that fits it. Example: at offset 3 an Int16 spans bytes 3
        /// and 4, which cross a 2-byte block, so alignment becomes 2, the padding is 1 and the
        /// field starts aligned. The stream is moved forward without writing, so it must be
        /// seekable.
        /// </summary>
        public static void AdjustGtAlignment(Stream stream, object field)
        {
            // This is the offset inside the current 4-byte block; a position on a multiple of 4
            // needs no padding for any size.
            int off = (int)stream.Position % MAX_ALIGNMENT;
            if (off == 0)
            {
                return;
            }
            int padding = 0;
            int alignment = 1;
            int size = SizeOfType(field.GetType());
            // Worked example: at offset 1, an Int32 (size 4) fails alignments 1 and 2. At
            // alignment 4 the padding is 3, so start 4 and end 7 fall in one block and Position
            // moves 3 bytes. Sizes are only 1, 2 or 4, so the loop always breaks by alignment 4. A
            // byte breaks at alignment 1 with no padding.
            while (alignment <= MAX_ALIGNMENT)
            {
                int start = off + padding;
                int end = start + size - 1;
                if (start / alignment == end / alignment)
                {
                    break;
                }
                alignment *= 2;
                padding = (alignment - off % alignment) % alignment;
            }

            // No bytes are written for the gap; whatever the stream holds there becomes the
            // padding.
            stream.Position += padding;
        }

        /// <summary>
        /// Arrays are sized by their element type and enums by their underlying type, so padding
        /// matches the primitive actually written.
        /// </summary>
        private static Type GetElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            if (type.IsEnum)
            {
                return Enum.GetUnderlyingType(type);
            }
            return type;
        }

        private static int SizeOfType(Type type)
        {
            type = GetElementType(type);
            // Single and Double share the 4-byte case, and every type not listed also counts as 4.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                case TypeCode.SByte:
                case TypeCode.Byte:
                    return sizeof(byte);
                case TypeCode.Char:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                    return sizeof(short);
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Single:
                case TypeCode.Double:
                    return sizeof(int);
                default:
                    return sizeof(int);
            }
        }
        #endregion

        #region Encoding
        /* 新增設定預設字串編碼的屬性 */
        public static SerializationStringEncoding stringEncoding {
            get {
                return s_defaultStringEncoding;
            }
            set {
                // Only BIG5 and GB2312 are accepted, so once set the property can never return to
                // NONE.
                if (SerializationStringEncoding.BIG5 != value && 
                    SerializationStringEncoding.GB2312 != value) {
                    throw new SerializationException("Only big5 and gb2312 is accept for string encoding!");
                }
                s_defaultStringEncoding = value;
            }
        }

        /* 依照不同方式回傳 encode 過的字串 */
        private static byte[] EncodeString(string input, StringType stringType)
        {
            // Every string path throws until stringEncoding is set, including WIDE, WIDE_UTF8 and
            // CHAR_ARRAY, which never read the setting. It must therefore be set before any string
            // is serialized or deserialized.
            if (SerializationStringEncoding.NONE == stringEncoding) {
                throw new SerializationException("Default string encoding not set!");
            }

            if (StringType.WIDE == stringType) {
                // Encoding.Unicode is UTF-16 little-endian, and GetBytes adds no byte order mark,
                // so "ab" becomes 4 bytes.
                return Encoding.Unicode.GetBytes(input);
            } else if (StringType.WIDE_UTF8 == stringType) {
                return Encoding.UTF8.GetBytes(input);
            }

            if (StringType.CHAR_ARRAY == stringType) {
                // Writes one byte per char, keeping only the low 8 bits, so chars above U+00FF
                // lose their high byte.
                byte[] buffer = new byte[input.Length];
                for (int index = 0; index < input.Length; index++) {
                    buffer[index] = (byte)input[index];
                }
                return buffer;
            } else if (StringType.NARROW == stringType) {
                // NARROW works only under BIG5. Under GB2312, and for StringType.NONE, control
                // falls to the throw below.
                if (SerializationStringEncoding.BIG5 == stringEncoding) {
                    return Big5Converter.ToBig5(input);
                }
            }

            throw new SerializationException("String type or encoding not support!");
        }

        /* 依照不同方式回傳 decode 過的字串 */
        private static string DecodeString(byte[] input, StringType stringType)
        {
            if (SerializationStringEncoding.NONE == stringEncoding) {
                throw new SerializationException("Default string encoding not set!");
            }

            if (StringType.WIDE == stringType) {
                return Encoding.Unicode.GetString(input);
            } else if (StringType.WIDE_UTF8 == stringType) {
                return Encoding.UTF8.GetString(input);
            }

            if (StringType.CHAR_ARRAY == stringType) {
                // Each byte maps to the char with the same code, reversing the CHAR_ARRAY encoding
                // for chars up to U+00FF.
                char[] buffer = new char[input.Length];
                for (int index = 0; index < input.Length; index++) {
                    buffer[index] = (char)input[index];
                }
                return new string(buffer);
            } else if (StringType.NARROW == stringType) {
                if (SerializationStringEncoding.BIG5 == stringEncoding) {
                    return Big5Converter.ToUnicode(input);
                }
            }
            
            throw new SerializationException("String type or encoding not support!");
        }
        #endregion

    }
}
