// Stand-in for the host client's framework, which can't be had here: the place of a text,
// read from the design data.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace hs_client_framework
{
    public class CTextData
    {
        public double myLeft = 0;
        public double myTop = 0;

        public CTextData(XmlReader _xml)
        {
            myLeft = readDouble(_xml, "left", myLeft);
            myTop = readDouble(_xml, "top", myTop);
        }
        // Places the element at left/top on the canvas and adds it there.
        internal void place(UIElement _element, Canvas _canvas)
        {
            Canvas.SetLeft(_element, myLeft);
            Canvas.SetTop(_element, myTop);
            _canvas.Children.Add(_element);
        }
        protected static double readDouble(XmlReader _xml, string _name, double _default)
        {
            string strValue = _xml.GetAttribute(_name);
            if (strValue == null)
                return _default;
            return double.Parse(strValue, CultureInfo.InvariantCulture);
        }
    }
}
