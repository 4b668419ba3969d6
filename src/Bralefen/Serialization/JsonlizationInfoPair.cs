/*
 * Holds one queued member: its C# name, its declared type and the key used for it in JSON.
 */
namespace Bralefen.Serialization
{
    using System;

    public class JsonlizationInfoPair
    {
        public JsonlizationInfoPair(string name, Type type, string jsonName)
        {
            this.name = name;
            this.type = type;
            this.jsonName = jsonName;
        }

        /// <summary>
        /// Without an explicit key, the member name is used as the JSON key.
        /// </summary>
        public JsonlizationInfoPair(string name, Type type)
            : this(name, type, name)
        { }



        public string info
        {
            // Gives a text form for messages, for example (hp:System.Int32:HP).
            get { return string.Format("({0}:{1}:{2})", name, type, jsonName); }
        }

        public string name { get; set; }
        public Type type { get; set; }
        public string jsonName { get; set; }
    }
}
