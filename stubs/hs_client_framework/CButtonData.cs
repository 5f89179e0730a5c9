// Stand-in for the host client's framework, which can't be had here: the place, size and text
// of a button, read from the design data.
using System.Xml;

namespace hs_client_framework
{
    public class CButtonData : CTextData
    {
        public double myWidth = double.NaN;
        public double myHeight = double.NaN;
        public string myText = null;

        public CButtonData(XmlReader _xml) : base(_xml)
        {
            myWidth = readDouble(_xml, "width", myWidth);
            myHeight = readDouble(_xml, "height", myHeight);
            myText = _xml.GetAttribute("text");
        }
    }
}
