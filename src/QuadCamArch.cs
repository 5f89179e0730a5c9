/*
 * Shows pictures from camera archives inside a canvas that the host supplies. onDesignData reads
 * the command buttons, date and time formats and hint text. onProjectData builds the camera list,
 * and run stores the display canvas; both must come before show. show builds the picture canvas,
 * buttons, hint and, for several cameras, a sub control, then starts a fetch. The fetch asks the
 * environment for an archive's picture list and answers in onCamArchivComplete. That callback
 * stores the list and loads one JPEG, which displayCam scales and shows. The indexes aktCam and
 * aktArchPic are shared by every handler and pick which archive and picture are shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using hs_client_framework;

namespace hs_client_quad_camarchiv
{
    /// <summary>
    /// Host-facing content object that keeps the current camera and picture position and is driven
    /// by the IQuadContent calls and by clicks on its buttons.
    /// </summary>
    public class CQuadCamArch : IQuadContent
    {
        private string myTitel = null;
        private CText myHint = null;
        private CTextData myHintData = null;
        private int myId = 0;
        public static int countThread = 0;

        /// <summary>
        /// Only image in myCamCanvas; each new frame replaces its Source. It is null after clear,
        /// and displayCam checks for that.
        /// </summary>
        internal Image camImage = null;
        private Thread camThread = null;
        /// <summary>
        /// Cameras in the order their camarchiv elements appeared in the project data; aktCam
        /// indexes into this list.
        /// </summary>
        List<CQuadCameraArchiv> camList = null;
        private CQuadSubControl camControl = null;
        /// <summary>
        /// Index of the shown camera in camList.
        /// </summary>
        private int aktCam = 0;
        /// <summary>
        /// Index into the current camera's picture lists; -1 stands for the last picture and is
        /// resolved in refreshCamPic.
        /// </summary>
        private int aktArchPic = 0;

        public int threadSession = 0;

        private Canvas myDisplay = null;
        private Canvas myCamCanvas = null;

        /// <summary>
        /// Format strings for DateTime.ToString, replaced by the datetime design element; a missing
        /// attribute gives null, which formats like ToString().
        /// </summary>
        private string myDateString = "d";
        private string myTimeString = "t";
        public delegate void dlgDisplayCam(BitmapFrame _bmFrame);
        public delegate void dlgShowCam();

        /// <summary>
        /// Size of the last frame laid out; calcImage only recomputes when a frame size differs,
        /// and show resets these to 0 so the first frame always lays out.
        /// </summary>
        private double baseWidth = 0;
        private double baseHeight = 0;

        /// <summary>
        /// Slot i holds the button for design pos i+1. Keys 0/1 go to the first/previous picture,
        /// slot 2 shows the date, and keys 3/4 go to the next/last picture. show and the mouse
        /// toggle use only slots 0 to 4, while clear walks all six.
        /// </summary>
        CButtonData[] cmdBtnDataList = new CButtonData[6];
        CButton[] cmdBtnList = new CButton[6];

        public CQuadCamArch()
        {
            camList = new List<CQuadCameraArchiv>();
        }
        public int _id
        {
            get
            {
                return myId;
            }
            set
            {
                myId = value;
            }
        }
        public string _title
        {
            get { return myTitel; }
            set { myTitel = value; }
        }
        public void onBroadcast(string _msg, string _value)
        {

        }
        public void onAbortAction()
        {

        }
        /// <summary>
        /// Aborts and drops the camera thread if one is set.
        /// </summary>
        public void onHaltPlugin()
        {
            if (camThread != null)
            {
                camThread.Abort();
                camThread = null;
            }
        }
        public void onSetConfigState(bool _state)
        {

        }
        /// <summary>
        /// Reads the children of the root element. A cmd_btn whose pos lies from 1 to 6 fills slot
        /// pos-1, while a missing or out-of-range pos is ignored. A non-numeric pos makes int.Parse
        /// throw out of this method.
        /// </summary>
        public void onDesignData(byte[] _data)
        {
            XmlReader xml = XmlReader.Create(new MemoryStream(_data));
            // DOM Tag PROJECTDATA
            xml.MoveToContent();
            // Blockelement ?
            if (!xml.IsEmptyElement)
            {
                string strBlockTag = xml.Name;
                // innerhalb des Blocks lesen
                while (xml.Read())
                {
                    // Ende des umschliessenden Block-Tags ?
                    if ((xml.NodeType == XmlNodeType.EndElement) && (xml.Name == strBlockTag))
                        break;
                    // Only element starts are handled; text and end tags of nested elements are
                    // skipped by the loop.
                    if (xml.NodeType == XmlNodeType.Element)
                    {
                        switch (xml.Name)
                        {
                            case "cmd_btn":
                                {
                                    string strPos = xml.GetAttribute("pos");
                                    if (strPos != null)
                                    {
                                        int nPos = int.Parse(strPos);
                                        if ((nPos >= 1) && (nPos <= cmdBtnDataList.Length))                                            
                                        cmdBtnDataList[nPos - 1] = new CButtonData(xml);
                                    }
                                    break;
                                }
                            case "datetime":
                                {
                                    myDateString = xml.GetAttribute("date");
                                    myTimeString = xml.GetAttribute("time");
                                    break;
                                }
                            case "txt":
                                {
                                    myHintData = new CTextData(xml);
                                    break;
                                }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Each camarchiv element adds one camera; a second call appends to the existing list
        /// instead of replacing it.
        /// </summary>
        public void onProjectData(byte[] _data)
        {
            XmlReader xml = XmlReader.Create(new MemoryStream(_data));
            // DOM Tag PROJECTDATA
            xml.MoveToContent();
            // Blockelement ?
            if (!xml.IsEmptyElement)
            {
                string strBlockTag = xml.Name;
                // innerhalb des Blocks lesen
                while (xml.Read())
                {
                    // Ende des umschliessenden Block-Tags ?
                    if ((xml.NodeType == XmlNodeType.EndElement) && (xml.Name == strBlockTag))
                        break;
                    if (xml.NodeType == XmlNodeType.Element)
                    {
                        switch (xml.Name)
                        {
                            case "camarchiv":
                                {
                                    CQuadCameraArchiv camera = new CQuadCameraArchiv();
                                    camera.onProjectData(xml);

                                    camList.Add(camera);
                                    break;
                                }
                        }
                    }
                }
            }
        }
        public void onUserDefData(byte[] _data)
        {

        }
        public void init(int _id, string _titel)
        {
            myId = _id;
            myTitel = _titel;
        }
        /// <summary>
        /// Only keeps the canvas; show, calcImage and clear all use it, so run must be called
        /// first.
        /// </summary>
        public void run(Canvas _display)
        {
            try
            {
                myDisplay = _display;
            }
            catch (Exception exc)
            {
                CLog.logError(exc.ToString());
            }
        }
        /// <summary>
        /// Builds the view for camera _pos. A position outside the list falls back to camera 0, and
        /// an empty list builds nothing. The canvas stays hidden until the first frame arrives, and
        /// any failure tears everything down through clear.
        /// </summary>
        public void show(int _pos)
        {
            try
            {
                aktArchPic = 0;
                if (camList.Count > 0)
                {
                    aktCam = 0;
                    if ((_pos >= 0) && (_pos < camList.Count))
                        aktCam = _pos;

                    myCamCanvas = new Canvas();
                    myCamCanvas.SetValue(Canvas.TopProperty, 0.0);
                    myCamCanvas.SetValue(Canvas.LeftProperty, 0.0);
                    myCamCanvas.Visibility = Visibility.Hidden;
                   // Attached on every show and detached at the end of clear, so show and clear
                   // are meant to alternate.
                   myDisplay.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(onMouseLeftButtonDown);
                    myDisplay.Children.Add(myCamCanvas);
                    myCamCanvas.ClipToBounds = true;

                    for (int i = 0; i < 5; i++)
                    {
                        if (cmdBtnDataList[i] != null)
                        {
                            cmdBtnList[i] = CButton.create(cmdBtnDataList[i], myDisplay, new CButton.DelegateOnClickKey(onCmdClick), i);
                            cmdBtnList[i]._visible = true;
                        }
                    }
                    if (myHintData != null)
                    {
                        myHint = CText.create(myHintData, myDisplay);
                        myHint._visible = true;
                    }
                    baseWidth = 0;
                    baseHeight = 0;

                        // Created before showCam because the fetch ends in displayCam, which needs
                        // the image.
                        camImage = new Image();
                        myCamCanvas.Children.Add(camImage);
                        showCam();

                    // The sub control appears only with two or more cameras; with three cameras
                    // and aktCam 2, left is active and right is not.
                    if (camList.Count > 1)
                    {
                        camControl = new CQuadSubControl();
                        myDisplay.Children.Add(camControl);
                        camControl.run(onLeftClick, onRightClick);
                        camControl._leftActive = (aktCam > 0);
                        camControl._rightActive = (aktCam < (camList.Count - 1));
                        camControl._text = camList[aktCam].myTitel;
                    }
                }
            }
            catch (Exception exc)
            {
                CLog.logError(exc.ToString());
                clear();
            }
        }
        /// <summary>
        /// Keys 0 and 4 refetch the archive list, jumping to index 0 or to the last index (-1).
        /// Keys 1 and 3 step one picture within the stored list without refetching.
        /// </summary>
        void onCmdClick(int _key)
        {
            try
            {
                if (_key == 0)
                {
                    aktArchPic = 0;
                    refreshCamArch();
                }
                if ((_key == 1) && (aktArchPic > 0))
                {
                    aktArchPic--;
                    refreshCamPic();
                }
                // If the list has not arrived yet, myPicList is null; the exception is caught and
                // logged below.
                if ((_key == 3) && (aktArchPic < camList[aktCam].myPicList.Length - 1))
                {
                    aktArchPic++;
                    refreshCamPic();
                }
                if (_key == 4)
                {
                    aktArchPic = -1;
                    refreshCamArch();
                }
            }
            catch (Exception exc)
            {
                CLog.logError(exc.ToString());
            }
        }

        /// <summary>
        /// Toggles every existing button. The hint takes the new visibility of the last button
        /// toggled, and stays hidden when no buttons exist.
        /// </summary>
        private void onMouseLeftButtonDown(object sender, System.Windows.Input.MouseEventArgs e)
        { 
            bool hintState = false;
            for (int i = 0; i < 5; i++)
            {
                if (cmdBtnList[i] != null)
                {
                    hintState = !cmdBtnList[i]._visible;
                    cmdBtnList[i]._visible = !cmdBtnList[i]._visible;
                }
            }
            if (myHint != null)
            {
                myHint._visible = hintState;
            }

        }

        /// <summary>
        /// Lays out a frame of _width by _height in the display. scaleCamera 1 uses the larger
        /// ratio, so the frame covers the display. Mode 2 uses the smaller ratio, so it fits
        /// inside. Any other mode keeps only the environment scale.
        /// </summary>
        public void calcImage(double _width, double _height)
        {
            if ((baseWidth != _width) || (baseHeight != _height))
            {
                double sizeW = myDisplay.Width;
                double sizeH = myDisplay.Height;

                double camScaleW = 1;
                double camScaleH = 1;
                // With environment scales set, the display size is measured in scaled units and
                // the start factors are their inverses.
                if ((CQuadEnvironment._item.scaleWidth > 0) && (CQuadEnvironment._item.scaleHeight > 0))
                {
                    camScaleW = 1 / CQuadEnvironment._item.scaleWidth;
                    camScaleH = 1 / CQuadEnvironment._item.scaleHeight;
                    sizeW *= CQuadEnvironment._item.scaleWidth;
                    sizeH *= CQuadEnvironment._item.scaleHeight;
                }
                if (CQuadEnvironment._item.scaleCamera == 1)
                {
                    // Example: display 400x300, no environment scale, frame 640x360. Ratios 0.625
                    // and 0.833 give 0.833, so the canvas becomes 480x360 before scaling. The
                    // image sits at left -80, and ClipToBounds crops the overflow.
                    double xCamScale = sizeW / _width;
                    double yCamScale = sizeH / _height;

                    camScaleW *= Math.Max(xCamScale, yCamScale);
                    camScaleH *= Math.Max(xCamScale, yCamScale);
                }
                else if (CQuadEnvironment._item.scaleCamera == 2)
                {
                    double xCamScale = sizeW / _width;
                    double yCamScale = sizeH / _height;
                    // Example: display 400x300, frame 800x600. Both ratios are 0.5, so the canvas
                    // is 800x600, and the transform shrinks it back to 400x300.
                    camScaleW *= Math.Min(xCamScale, yCamScale);
                    camScaleH *= Math.Min(xCamScale, yCamScale);
                }

                // A zero factor, for example from a display of zero Width under mode 2, would make
                // the divisions infinite, so the canvas then takes the display size directly.
                if ((camScaleW > 0) && (camScaleH > 0))
                {
                    myCamCanvas.Width = myDisplay.Width / camScaleW;
                    myCamCanvas.Height = myDisplay.Height / camScaleH;
                    myCamCanvas.RenderTransform = new ScaleTransform(camScaleW, camScaleH);
                }
                else
                {
                    myCamCanvas.Width = myDisplay.Width;
                    myCamCanvas.Height = myDisplay.Height;
                }

                // Centres the image in the unscaled canvas; negative offsets arise when the frame
                // is larger than the canvas.
                camImage.SetValue(Canvas.TopProperty, (myCamCanvas.Height - _height) / 2);
                camImage.SetValue(Canvas.LeftProperty, (myCamCanvas.Width - _width) / 2);

                baseWidth = _width;
                baseHeight = _height;
            }
        }

        /// <summary>
        /// Moves to the previous camera; nothing happens at the first one.
        /// </summary>
        public void onLeftClick()
        {
            try
            {
                if (aktCam > 0)
                {
                    aktCam--;
                    setAktCam();
                }
            }
            catch (Exception exc)
            {
                CLog.logError(exc.ToString());
            }
        }
        /// <summary>
        /// Moves to the next camera; nothing happens at the last one.
        /// </summary>
        public void onRightClick()
        {
            try
            {
                if (aktCam < (camList.Count - 1))
                {
                    aktCam++;
                    setAktCam();
                }
            }
            catch (Exception exc)
            {
                CLog.logError(exc.ToString());
            }
        }
        /// <summary>
        /// Only reached through the sub control's arrows, so camControl is set here. It updates the
        /// arrows and title, then starts again at picture 0 with a new fetch.
        /// </summary>
        void setAktCam()
        {
            camControl._leftActive = (aktCam > 0);
            camControl._rightActive = (aktCam < (camList.Count - 1));
            camControl._text = camList[aktCam].myTitel;

            aktArchPic = 0;

            showCam();
        }
        /// <summary>
        /// Removes what show built. Each part has its own try, so one failed removal does not stop
        /// the rest, and every field is nulled in finally. Removing the handler with a new delegate
        /// works because delegates compare by target and method.
        /// </summary>
        public void clear()
        {
            try
            {
                for (int i = 0; i < cmdBtnList.Length; i++)
                {
                    if (cmdBtnList[i] != null)
                    {
                        cmdBtnList[i].clear();
                        cmdBtnList[i] = null;
                    }
                }
                if (camControl != null)
                {
                        try
                        {
                            myDisplay.Children.Remove(camControl);
                            camControl.clear();
                        }
                        catch (Exception) { }
                        finally
                        {
                            camControl = null;
                        }
                }
                if (camThread != null)
                {
                        try
                        {
                            // Incremented so a running loader can see that its session has ended.
                            threadSession++;
                        }
                        catch (Exception exc)
                        {
                            CLog.logError(exc.ToString());
                        }
                        finally
                        {
                            camThread = null;
                        }
                }
                if (myHint != null)
                {
                        try
                        {
                            myCamCanvas.Children.Remove(myHint);
                            myHint.clear();
                        }
                        catch (Exception) { }
                        finally
                        {
                            myHint = null;
                        }
                }
                if (camImage != null)
                {
                        try
                        {
                            myCamCanvas.Children.Remove(camImage);
                        }
                        catch (Exception) { }
                        finally
                        {
                            camImage = null;
                        }
                }
                if (myCamCanvas != null)
                {
                        try
                        {
                            myDisplay.Children.Remove(myCamCanvas);
                        }
                        catch (Exception) { }
                        finally
                        {
                            myCamCanvas = null;
                        }
                }
                myDisplay.MouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(onMouseLeftButtonDown);
            }
            catch (Exception exc)
            {
                CLog.logError(exc.ToString());
            }
        }
        /// <summary>
        /// Hides the old frame until the new list and picture arrive through onCamArchivComplete.
        /// </summary>
        public void refreshCamArch()
        {
            if(myCamCanvas != null)
                    myCamCanvas.Visibility = Visibility.Hidden;

            CQuadEnvironment._item.getCamArchiv(camList[aktCam].myArchID, onCamArchivComplete);
        }
        public void onCamArchivComplete(int _key, string[] _date, string[] _id)
        {
            try
            {
                // _key is the archive that answered; an answer for a camera that is no longer
                // the current one is dropped, so its lists are not stored under the new camera.
                if ((_date != null) && (_key == camList[aktCam].myArchID))
                {
                    // Both lists are stored reversed. For example, _id of 11, 12 and 13 becomes
                    // 13, 12 and 11. An id that does not parse is stored as 0.
                    camList[aktCam].myPicList = new int[_id.Length];
                    for (int i = 0; i < _id.Length; i++)
                        Int32.TryParse(_id[_id.Length - 1 - i], out camList[aktCam].myPicList[i]);
                    camList[aktCam].myDateList = new string[_date.Length];
                    for (int i = 0; i < _date.Length; i++)
                        camList[aktCam].myDateList[i] = _date[_date.Length - 1 - i];

                    refreshCamPic();
                }
            }
            catch (Exception exc)
            {
                CLog.logError(exc.ToString());
            }
        }
        public void refreshCamPic()
        {
            try
            {
                // Resolves -1 to the last index; with an empty list it stays -1, and the indexing
                // below throws and is logged.
                if (aktArchPic < 0)
                    aktArchPic = camList[aktCam].myDateList.Length - 1;

                // The date button, its hint and the enabling of its neighbours are only updated
                // when slot 2 was designed.
                if (cmdBtnDataList[2] != null)
                {
                    // The date string holds year, month, day, hour, minute and second as 4, 2, 2,
                    // 2, 2 and 2 digits from its start; a shorter or non-numeric string throws,
                    // and the error is logged.
                    string strDate = camList[aktCam].myDateList[aktArchPic];
                    DateTime dt = new DateTime(
                        int.Parse(strDate.Substring(0, 4)), int.Parse(strDate.Substring(4, 2)), int.Parse(strDate.Substring(6, 2)),
                            int.Parse(strDate.Substring(8, 2)), int.Parse(strDate.Substring(10, 2)), int.Parse(strDate.Substring(12, 2)));
                    cmdBtnList[2]._text = dt.ToString(myDateString) + " " + dt.ToString(myTimeString);
                    
                    if (myHint != null)
                    {
                        // One-based position against the count, for example 1 / 3 for index 0 of
                        // three pictures.
                        myHint._text = (aktArchPic+1).ToString() + " / " + camList[aktCam].myPicList.Length.ToString();
                    }

                    // First and previous are disabled at index 0, and next and last are disabled
                    // at the final index.
                    cmdBtnList[0]._active = aktArchPic != 0;
                    cmdBtnList[1]._active = aktArchPic != 0;
                    cmdBtnList[3]._active = aktArchPic != (camList[aktCam].myDateList.Length - 1);
                    cmdBtnList[4]._active = aktArchPic != (camList[aktCam].myDateList.Length - 1);
                }

                // The picture is fetched by archive id and picture id. IgnoreImageCache forces a
                // fresh load for every request.
                Uri imageUrl = CQuadEnvironment._item.buildCamArchivPicUrl(camList[aktCam].myArchID, 
                                                           camList[aktCam].myPicList[aktArchPic]);
                JpegBitmapDecoder jpgDecoder = new JpegBitmapDecoder(imageUrl, BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.None);
                // Runs displayCam synchronously on the image's dispatcher thread with the decoded
                // first frame.
                camImage.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new dlgDisplayCam(displayCam), jpgDecoder.Frames[0]);
            }
            catch (Exception exc)
            {
                CLog.logError(exc.ToString());
            }
        }
        public void loadCamThread(object _threadSession)
        {
        }
        /// <summary>
        /// Ignores frames that arrive after clear has nulled the image. It lays out the frame
        /// before setting Source and shows the canvas that refreshCamArch hid.
        /// </summary>
        private void displayCam(BitmapFrame _bmFrame)
        {
            try
            {
                if ((camImage != null) && (_bmFrame != null))
                {
                    calcImage(_bmFrame.Width, _bmFrame.Height);

                    camImage.Source = _bmFrame;
                    if ((myCamCanvas != null) && (myCamCanvas.Visibility == Visibility.Hidden))
                        myCamCanvas.Visibility = Visibility.Visible;
                }
            }
            catch (Exception exc)
            {
                CLog.logError(exc.ToString());
            }
        }
        /// <summary>
        /// Makes the designed buttons visible and blanks the hint and date texts, then starts the
        /// fetch for the current camera.
        /// </summary>
        public void showCam()
        {
            try
            {
                for (int i = 0; i < 5; i++)
                {
                    if (cmdBtnDataList[i] != null)
                    {
                        cmdBtnList[i]._visible = true;
                    }
                }
                if (myHint != null)
                {
                    myHint._text = "";
                }
                if (cmdBtnDataList[2] != null)
                {
                    cmdBtnList[2]._text = "";
                }
                
                refreshCamArch();
            }
            catch (Exception exc)
            {
                CLog.logError(exc.ToString());
            }
        }

        public void onDataChanged(int _type, int _key)
        {

        }
    }
    /// <summary>
    /// One archive camera from the project data; its lists stay null until the first answer for its
    /// archive id arrives.
    /// </summary>
    class CQuadCameraArchiv
    {
        public string myTitel = null;

        public int myArchID = 0;

        /// <summary>
        /// Parallel arrays in which the same index refers to the same picture: its date string and
        /// its id.
        /// </summary>
        public string[] myDateList = null;
        public int[] myPicList = null;

        public void onProjectData(XmlReader _xml)
        {
            myTitel = _xml.GetAttribute("title");
            // A missing or non-numeric archid leaves myArchID at 0, because TryParse sets the out
            // value to 0 on failure.
            int.TryParse(_xml.GetAttribute("archid"), out myArchID);
        }
    }
}
