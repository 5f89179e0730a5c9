// Stand-in for the host client's framework, which can't be had here: a button placed on a
// canvas that reports its key when clicked.
using System.Windows;
using System.Windows.Controls;

namespace hs_client_framework
{
    public class CButton : Button
    {
        public delegate void DelegateOnClickKey(int _key);

        private Canvas myCanvas = null;

        public static CButton create(CButtonData _data, Canvas _canvas, DelegateOnClickKey _onClick, int _key)
        {
            CButton button = new CButton();
            button.myCanvas = _canvas;
            button.Width = _data.myWidth;
            button.Height = _data.myHeight;
            button.Content = _data.myText;
            button.Click += delegate { _onClick(_key); };
            _data.place(button, _canvas);
            return button;
        }
        public bool _visible
        {
            get { return Visibility == Visibility.Visible; }
            set { Visibility = value ? Visibility.Visible : Visibility.Hidden; }
        }
        public string _text
        {
            get { return Content as string; }
            set { Content = value; }
        }
        public bool _active
        {
            get { return IsEnabled; }
            set { IsEnabled = value; }
        }
        public void clear()
        {
            myCanvas.Children.Remove(this);
        }
    }
}
