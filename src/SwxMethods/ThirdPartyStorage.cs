using System.Collections.Generic;

namespace DimIQ.SwxMethods
{
    /// <summary>
    /// Keeps each open drawing's balloon record as XML, keyed by the drawing.
    /// </summary>
    public static class ThirdPartyStorage
    {
        private static readonly Dictionary<SolidWorks.Interop.sldworks.ModelDoc2, string> drawingXml = new Dictionary<SolidWorks.Interop.sldworks.ModelDoc2, string>();

        /// <summary>
        /// Sets xmlDrawingData to the drawing's stored XML and returns it read back; a drawing with
        /// no record gives an empty DrawingData.
        /// </summary>
        public static DrawingData ReadXMLDrawingData(SolidWorks.Interop.sldworks.ModelDoc2 swDwg, ref string xmlDrawingData)
        {
            if (!drawingXml.TryGetValue(swDwg, out xmlDrawingData))
                return new DrawingData();
            return XmlData.DeserializeXMLDrawingData(xmlDrawingData);
        }

        public static void WriteDataToDictionary(SolidWorks.Interop.sldworks.ModelDoc2 swDwg, string xml, ref string xmlDrawingData)
        {
            drawingXml[swDwg] = xml;
            xmlDrawingData = xml;
        }
    }
}
