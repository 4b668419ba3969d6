/*
 * Exception the serializer throws when one of its own checks fails; it carries only a message.
 */
namespace Bralefen.Serialization
{
    using System;
    using System.Runtime.Serialization;
  
    public class SerializationException : Exception
    {
        public SerializationException(string message) : base(message) {}
    }
}
