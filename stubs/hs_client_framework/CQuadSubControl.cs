// Stand-in for the host client's framework, which can't be had here: a switcher with a left
// button, a title and a right button.
using System;
using System.Windows.Controls;

namespace hs_client_framework
{
    public class CQuadSubControl : StackPanel
    {
        private Button myLeft = null;
        private TextBlock myTitle = null;
        private Button myRight = null;

        public void run(Action _onLeft, Action _onRight)
        {
            Orientation = Orientation.Horizontal;
            myLeft = new Button();
            myLeft.Content = "<";
            myLeft.Click += delegate { _onLeft(); };
            myTitle = new TextBlock();
            myTitle.Margin = new System.Windows.Thickness(8, 0, 8, 0);
            myRight = new Button();
            myRight.Content = ">";
            myRight.Click += delegate { _onRight(); };
            Children.Add(myLeft);
            Children.Add(myTitle);
            Children.Add(myRight);
        }
        public bool _leftActive
        {
            set { myLeft.IsEnabled = value; }
        }
        public bool _rightActive
        {
            set { myRight.IsEnabled = value; }
        }
        public string _text
        {
            set { myTitle.Text = value; }
        }
        public void clear()
        {
            Children.Clear();
            myLeft = null;
            myTitle = null;
            myRight = null;
        }
    }
}
