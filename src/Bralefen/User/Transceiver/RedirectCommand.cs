/*
 * Nests one Command inside another. OutputRedirectCommand packs an index and the inner command
 * into RedirectContent and writes it into a new Command of the given type. InputRedirectCommand
 * rebuilds RedirectContent from raw bytes with Serializer.Deserialize. RedirectContent exposes the
 * index and the wrapped command as read-only properties.
 */
using System.IO;
using Bralefen.Common;
using Bralefen.Protocols;
using Bralefen.Serialization;

namespace Bralefen.User.Transceiver
{
    internal static class RedirectCommand
    {
        public static Command OutputRedirectCommand(byte type, uint index, Command command)
        {
            var content = new RedirectContent(index, command);
            var output = new Command(type);
            output.WriteObject(content);
            return output;
        }

        public static RedirectContent InputRedirectCommand(byte[] content)
        {
            var input = new MemoryStream(content);

            var redirectContent = new RedirectContent();
            Serializer.Deserialize(input, ref redirectContent);
            return redirectContent;
        }
    }

    internal sealed class RedirectContent : Serializable
    {
        private uint    m_index;
        private Command m_packageCommand;

        public RedirectContent() //for deserialize
        {
            m_index = 0;
            // Gives Deserialize, which takes the content by ref, an existing empty Command to
            // fill.
            m_packageCommand = new Command();
        }

        public RedirectContent(uint index, Command command)
        {
            m_index = index;
            m_packageCommand = command;
        }

        public void GetObjectData(SerializationInfo info)
        {
            info.AddValue(() => m_index);
            info.AddValue(() => m_packageCommand);
        }

        public uint index { get { return m_index; } }
        public Command packageCommand { get { return m_packageCommand; } }
    }
}
