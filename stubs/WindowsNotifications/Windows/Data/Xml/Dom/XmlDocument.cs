// Stand-in for the WinRT type Windows.Data.Xml.Dom.XmlDocument (not available to net48 here): it
// holds a parsed XML document, loaded from text and written back as text.
namespace Windows.Data.Xml.Dom
{
    public sealed class XmlDocument
    {
        private readonly System.Xml.XmlDocument _document = new System.Xml.XmlDocument();

        /// <summary>
        /// Parses the text; malformed XML throws as the platform's loader does.
        /// </summary>
        public void LoadXml(string xml)
        {
            _document.LoadXml(xml);
        }

        public string GetXml()
        {
            return _document.OuterXml;
        }
    }
}
