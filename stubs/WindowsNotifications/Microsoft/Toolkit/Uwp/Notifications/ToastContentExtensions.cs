// Stand-in for ToastContent.GetXml(), which the toolkit has only in its WinRT builds: the toast's
// XML text (ToastContent.GetContent) loaded into a Windows.Data.Xml.Dom.XmlDocument.
using Windows.Data.Xml.Dom;

namespace Microsoft.Toolkit.Uwp.Notifications
{
    public static class ToastContentExtensions
    {
        public static XmlDocument GetXml(this ToastContent content)
        {
            var document = new XmlDocument();
            document.LoadXml(content.GetContent());
            return document;
        }
    }
}
