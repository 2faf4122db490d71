// Stands in for the apps on the reader device (programs of the device, which cannot be had): the XML texts their
// configuration commands carry, as the program's app view models write and read them.
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace RRU4DotNet
{
    internal static class SimulatedAppXml
    {
        /// <summary>Reads the XML text of a Set command; refused (with the parser's message) unless it is a <paramref name="root"/> element.</summary>
        internal static tResultFlag Read(byte[] data, XName root, out XElement element, out byte[] answer)
        {
            answer = Array.Empty<byte>();
            try
            {
                element = XElement.Load(new MemoryStream(data ?? Array.Empty<byte>()), LoadOptions.PreserveWhitespace);
            }
            catch (XmlException e)
            {
                element = null;
                answer = Encoding.UTF8.GetBytes(e.Message);
                return tResultFlag.NONSPECIFIC;
            }

            return element.Name == root ? tResultFlag.NOERROR : tResultFlag.NONSPECIFIC;
        }

        /// <summary>The XML text of a Get command's answer.</summary>
        internal static byte[] Bytes(XElement element) => Encoding.UTF8.GetBytes(element.ToString(SaveOptions.DisableFormatting));
    }
}
