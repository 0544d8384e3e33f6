/*
 * Turns a DrawingData into an XML string and back, using one XmlSerializer that is built once for
 * the type and shared by both methods.
 */
using System.IO;
using System.Xml.Serialization;

namespace DimIQ.SwxMethods
{
    public static class XmlData
    {
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(DrawingData));

        public static string SerializeXMLDrawingData(DrawingData drawingData)
        {
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, drawingData);
                return writer.ToString();
            }
        }

        public static DrawingData DeserializeXMLDrawingData(string xml)
        {
            using (StringReader reader = new StringReader(xml))
            {
                // Malformed XML or XML of another shape makes Deserialize throw
                // InvalidOperationException.
                return (DrawingData)serializer.Deserialize(reader);
            }
        }
    }
}
