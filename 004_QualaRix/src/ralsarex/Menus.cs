using System;
using System.Windows.Forms;
using System.IO;
using System.Net;
namespace ralsarex
{
    /// <summary>
    /// The menu class,it provides popupMenu and action of the menu.
    /// </summary>
    internal class Menus
    {
        /// <summary>
        ///The chrome browser.
        /// </summary>
        private ChromeWebBrowser browser;

        /// <summary>
        ///The image url.
        /// </summary>
        private string ImageUrl = string.Empty;

        /// <summary>
        /// The popupmenu.
        /// </summary>
        private ContextMenu popupMenu = new ContextMenu();

        /// <summary>
        /// The menuItem forward.
        /// </summary>
        private MenuItem mForward = new MenuItem();

        /// <summary>
        /// The menuItem back.
        /// </summary>
        private MenuItem mBack = new MenuItem();

        /// <summary>
        /// The menuItem allselect.
        /// </summary>
        private MenuItem mAllSelect = new MenuItem();

        /// <summary>
        /// The menuItem copy.
        /// </summary>
        private MenuItem mCopy = new MenuItem();

        /// <summary>
        /// The menuItem paste.
        /// </summary>
        private MenuItem mPaste = new MenuItem();

        /// <summary>
        /// The menuItem Savaimg.
        /// </summary>
        private MenuItem mSaveImg = new MenuItem();

        /// <summary>
        /// The menuItem print.
        /// </summary>
        private MenuItem mPrint = new MenuItem();

        /// <summary>
        /// The menuItem flush.
        /// </summary>
        private MenuItem mflush = new MenuItem();

        /// <summary>
        /// The menuItem viewsource.
        /// </summary>
        private MenuItem mViewSource = new MenuItem();

        /// <summary>
        /// The structure Menus.
        /// </summary>
        /// <param name="chromeBrowser">
        /// The chromeBrowser.
        /// </param>
        public Menus(ChromeWebBrowser chromeBrowser)
        {
            /* Init the members of the class. */
            browser = chromeBrowser;

            /* Init the MenuItems. */
            mForward.Name = Constant.MENU_NAME_FORWARD;
            mForward.Text = Constant.MENU_TEXT_FORWARD;

            mBack.Name = Constant.MENU_NAME_BACK;
            mBack.Text = Constant.MENU_TEXT_BACK;

            mAllSelect.Name = Constant.MENU_NAME_ALLSELECT;
            mAllSelect.Text = Constant.MENU_TEXT_ALLSELECT;

            mCopy.Name = Constant.MENU_NAME_COPY;
            mCopy.Text = Constant.MENU_TEXT_COPY;

            mPaste.Name = Constant.MENU_NAME_PASTE;
            mPaste.Text = Constant.MENU_TEXT_PASTE;

            mSaveImg.Name = Constant.MENU_NAME_SAVEIMG;
            mSaveImg.Text = Constant.MENU_TEXT_SAVEIMG;

            mPrint.Name = Constant.MENU_NAME_PRINT;
            mPrint.Text = Constant.MENU_TEXT_PRINT;

            mflush.Name = Constant.MENU_NAME_FLUSH;
            mflush.Text = Constant.MENU_TEXT_FLUSH;

            mViewSource.Name = Constant.MENU_NAME_VIEWSOURCE;
            mViewSource.Text = Constant.MENU_TEXT_VIEWSOURCE;

            /* Init the popupmenu. */
            popupMenu.MenuItems.Add(mForward);
            popupMenu.MenuItems.Add(mBack);
            // Items appear in the order they are added, and each "-" adds a separator between
            // groups.
            popupMenu.MenuItems.Add("-");
            popupMenu.MenuItems.Add(mAllSelect);
            popupMenu.MenuItems.Add(mCopy);
            popupMenu.MenuItems.Add(mPaste);
            popupMenu.MenuItems.Add("-");
            popupMenu.MenuItems.Add(mSaveImg);
            popupMenu.MenuItems.Add("-");
            popupMenu.MenuItems.Add(mPrint);
            popupMenu.MenuItems.Add(mflush);
            popupMenu.MenuItems.Add("-");
            popupMenu.MenuItems.Add(mViewSource);

            /* Bind the event to the MenuItems. */
            mForward.Click += new EventHandler(MenuItem_Click);
            // Each item is bound once here, so a click runs MenuItem_Click a single time.
            mBack.Click += new EventHandler(MenuItem_Click);
            mAllSelect.Click += new EventHandler(MenuItem_Click);
            mCopy.Click += new EventHandler(MenuItem_Click);
            mPaste.Click += new EventHandler(MenuItem_Click);
            mSaveImg.Click += new EventHandler(MenuItem_Click);
            mPrint.Click += new EventHandler(MenuItem_Click);
            mflush.Click += new EventHandler(MenuItem_Click);
            mViewSource.Click += new EventHandler(MenuItem_Click);
        }

        /// <summary>
        /// The method getPopupMenu.
        /// </summary>
        /// <returns>
        /// The popupMenu.
        /// </returns>
        public ContextMenu GetPopupMenu()
        {
            // This is always the same instance, so changes made by SetMenuType and Update show in
            // whatever holds it.
            return popupMenu;
        }

        /// <summary>
        /// The method SetMenuType.
        /// Set the menu type.
        /// </summary>
        /// <param name="menuType">
        /// The menuType.
        /// </param>
        /// <param name="editFlags">
        /// The editFlags.
        /// </param>
        /// <param name="imageUrl">
        /// The imageUrl.
        /// </param>
        /// <param name="linkUrl">
        /// The linkUrl.
        /// </param>
        /// <param name="selectText">
        /// The selectText.
        /// </param>
        /// <param name="pageUrl">
        /// The pageUrl.
        /// </param>
        /// <param name="frameUrl">
        /// The frameUrl.
        /// </param>
        public void SetMenuType
            (
            long menuType,
            long editFlags,
            string imageUrl,
            string linkUrl,
            string selectText,
            string pageUrl,
            string frameUrl
            )
        {
            /* Init the popupmenu that is MenuItems' state Variable. */
            bool bForward = browser.canGoForward();
            // Back and forward are asked of the browser on each call, so they match the history
            // when the menu is prepared. All other items except save image start enabled.
            bool bBack = browser.canGoBack();

            bool bAllSelect = true;
            bool bCopy = true;
            bool bPaste = true;
            bool bSaveImg = false;
            bool bPrint = true;
            bool bFlush = true;
            bool bViewSource = true;

            /* Set the popupmenu's MenuItems by the the parameter of this method. */
            switch (menuType)
            {
                default:
                    break;
                // Any menuType not listed takes the default branch and leaves every item but save
                // image enabled, including copy and paste, with ImageUrl left as it was.
                case 1:
                case 5:
                    bCopy = false;
                    bPaste = false;
                    bSaveImg = false;
                    break;
                case 9:
                case 13:
                    bCopy = false;
                    bPaste = false;
                    bSaveImg = true;
                    // Only these two cases store the clicked image URL. Every other call leaves
                    // ImageUrl holding the last URL stored, or empty if none was.
                    ImageUrl = imageUrl;
                    break;
                case 17:
                case 21:
                    bCopy = true;
                    bPaste = false;
                    bSaveImg = false;
                    break;
            }

            /* Set the enable state of the popupmenu's MenuItems. */
            SetMenuEnable(bForward, bBack, bAllSelect, bCopy, bPaste, bSaveImg, bPrint, bFlush, bViewSource);
        }

        /// <summary>
        ///The method MenuItem_Click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The EventArgs.
        /// </param>
        private void MenuItem_Click(object sender, EventArgs e)
        {
            // One handler serves every item and tells them apart by reference. A sender that
            // matches none of them does nothing.
            if (sender == mForward)
            {
                browser.GoForward();
            }
            else if (sender == mBack)
            {
                browser.GoBack();
            }
            else if (sender == mAllSelect)
            {
                browser.SelectAll();
            }
            else if (sender == mCopy)
            {
                browser.Copy();
            }
            else if (sender == mPaste)
            {
                browser.Paste();
            }
            else if (sender == mSaveImg)
            {
                SaveAsImage(ImageUrl);
            }
            else if (sender == mflush)
            {
                browser.Reload();
            }
            else if (sender == mPrint)
            {
                browser.Print();
            }
            else if (sender == mViewSource)
            {
                browser.ViewSource();
            }
        }

        /// <summary>
        /// The method SetMenuEnable.
        /// </summary>
        /// <param name="bForward">
        /// The bForward.
        /// </param>
        /// <param name="bBack">
        /// The bBack.
        /// </param>
        /// <param name="bAllSelect">
        /// The bAllSelect.
        /// </param>
        /// <param name="bCopy">
        /// The bCopy
        /// </param>
        /// <param name="bPaste">
        /// The bPaste.
        /// </param>
        /// <param name="bSaveImg">
        /// The bSaveImg.
        /// </param>
        /// <param name="bPrint">
        /// The bPrint.
        /// </param>
        /// <param name="bFlush">
        /// The bFlush.
        /// </param>
        /// <param name="bViewSource">
        /// The bViewSource.
        /// </param>
        private void SetMenuEnable
            (
            bool bForward,
            bool bBack,
            bool bAllSelect,
            bool bCopy,
            bool bPaste,
            bool bSaveImg,
            bool bPrint,
            bool bFlush,
            bool bViewSource
             )
        {
            // All nine items are set on every call, so no enabled state carries over from an
            // earlier popup.
            mForward.Enabled = bForward;
            mBack.Enabled = bBack;
            mAllSelect.Enabled = bAllSelect;
            mCopy.Enabled = bCopy;
            mPaste.Enabled = bPaste;
            mSaveImg.Enabled = bSaveImg;
            mPrint.Enabled = bPrint;
            mflush.Enabled = bFlush;
            mViewSource.Enabled = bViewSource;
        }

        /// <summary>
        /// The method SaveAsImage..
        /// </summary>
        /// <param name="imageUrl">
        /// The imageUrl.
        /// </param>
        private void SaveAsImage(string imageUrl)
        {
            /* pop-up dialog */
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();

            /* Constructing new path with windows path */
            int pos = imageUrl.LastIndexOf('/');
            // The suggested file name is the text after the last '/', so "a/b/pic.png" gives
            // "pic.png". With no '/', LastIndexOf returns -1 and the whole URL is used. A trailing
            // '/' gives an empty name, and a null URL throws here.
            string imageName = imageUrl.Substring(pos + 1);
            saveFileDialog1.FileName = imageName;

            // Cancelling the dialog skips the download entirely.
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                /* create file  */
                WebClient webclient = new WebClient();
                // The image is requested again from its URL, not taken from the rendered page.
                Stream img = webclient.OpenRead(@imageUrl);
                // FileMode.Create replaces an existing file of the chosen name.
                FileStream fileStream = new FileStream(saveFileDialog1.FileName, FileMode.Create, FileAccess.Write);
                byte[] buf = new byte[8192];
                int len = 0;
                // Read returns 0 only at end of stream. Writing len bytes rather than buf.Length
                // keeps a short last block from adding leftover bytes.
                while ((len = img.Read(buf, 0, buf.Length)) > 0)
                {
                    fileStream.Write(buf, 0, len);
                }
                img.Close();
                fileStream.Close();
            }
        }

        /// <summary>
        /// The method Update.
        /// </summary>
        public void Update()
        {
            // Re-reads names and labels from Constant so a change there shows without rebuilding
            // the menu. Keep this list in step with the constructor.
            mForward.Name = Constant.MENU_NAME_FORWARD;
            mForward.Text = Constant.MENU_TEXT_FORWARD;

            mBack.Name = Constant.MENU_NAME_BACK;
            mBack.Text = Constant.MENU_TEXT_BACK;

            mAllSelect.Name = Constant.MENU_NAME_ALLSELECT;
            mAllSelect.Text = Constant.MENU_TEXT_ALLSELECT;

            mCopy.Name = Constant.MENU_NAME_COPY;
            mCopy.Text = Constant.MENU_TEXT_COPY;

            mPaste.Name = Constant.MENU_NAME_PASTE;
            mPaste.Text = Constant.MENU_TEXT_PASTE;

            mSaveImg.Name = Constant.MENU_NAME_SAVEIMG;
            mSaveImg.Text = Constant.MENU_TEXT_SAVEIMG;

            mPrint.Name = Constant.MENU_NAME_PRINT;
            mPrint.Text = Constant.MENU_TEXT_PRINT;

            mflush.Name = Constant.MENU_NAME_FLUSH;
            mflush.Text = Constant.MENU_TEXT_FLUSH;

            mViewSource.Name = Constant.MENU_NAME_VIEWSOURCE;
            mViewSource.Text = Constant.MENU_TEXT_VIEWSOURCE;
        }
    }
}
