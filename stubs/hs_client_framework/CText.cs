// Stand-in for the host client's framework, which can't be had here: a text placed on a canvas.
using System.Windows;
using System.Windows.Controls;

namespace hs_client_framework
{
    public class CText : TextBlock
    {
        private Canvas myCanvas = null;

        public static CText create(CTextData _data, Canvas _canvas)
        {
            CText text = new CText();
            text.myCanvas = _canvas;
            _data.place(text, _canvas);
            return text;
        }
        public bool _visible
        {
            get { return Visibility == Visibility.Visible; }
            set { Visibility = value ? Visibility.Visible : Visibility.Hidden; }
        }
        public string _text
        {
            get { return Text; }
            set { Text = value; }
        }
        public void clear()
        {
            myCanvas.Children.Remove(this);
        }
    }
}
