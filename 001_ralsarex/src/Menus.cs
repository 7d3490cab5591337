/*
 * Builds one right-click context menu for a ChromeWebBrowser and routes its clicks back to that
 * browser. The constructor labels nine items from Constant, groups them with separators and hooks
 * all of them to one click handler. Before the menu is shown, the caller passes SetMenuType the
 * kind of spot clicked; it sets each item's enabled state and keeps the image URL for a later
 * save. Update reapplies the labels after Constant.SetLanguage changes them.
 */
using System;
using System.Windows.Forms;
using System.Net;
using System.IO;

namespace ralsarex
{
    class Menus
    {
        /// <summary>
        /// The browser that every menu action is sent to; the constructor sets it once.
        /// </summary>
        ChromeWebBrowser browser = null;
        ContextMenu popupMenu = new ContextMenu();
        MenuItem mForward = new MenuItem();
        MenuItem mBack = new MenuItem();
        MenuItem mAllSelect = new MenuItem();
        MenuItem mCopy = new MenuItem();
        MenuItem mPaste = new MenuItem();
        MenuItem mSaveImg = new MenuItem();
        MenuItem mPrint = new MenuItem();
        MenuItem mflush = new MenuItem();
        MenuItem mViewSource = new MenuItem();
        /// <summary>
        /// Remembered only when SetMenuType sees an image case. Other cases leave the previous URL
        /// in place, but save image is then disabled, so the old URL is not used.
        /// </summary>
        string ImageUrl = string.Empty;

        /// <summary>
        /// The item order below fixes the order shown to the user. Texts are read from Constant
        /// once here, so later language changes need Update.
        /// </summary>
        public Menus(ChromeWebBrowser chromeBrowser)
        {
            browser = chromeBrowser;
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
            popupMenu.MenuItems.Add(mForward);
            popupMenu.MenuItems.Add(mBack);
            // A "-" entry is shown as a separator line.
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
            // Every item shares one handler, which tells them apart by comparing the sender
            // against each field.
            mForward.Click += new System.EventHandler(MenuItem_Click);
            mBack.Click += new System.EventHandler(MenuItem_Click);
            mAllSelect.Click += new System.EventHandler(MenuItem_Click);
            mCopy.Click += new System.EventHandler(MenuItem_Click);
            mPaste.Click += new System.EventHandler(MenuItem_Click);
            mSaveImg.Click += new System.EventHandler(MenuItem_Click);
            mPrint.Click += new System.EventHandler(MenuItem_Click);
            mflush.Click += new System.EventHandler(MenuItem_Click);
            mViewSource.Click += new System.EventHandler(MenuItem_Click);
        }
        /// <summary>
        /// Returns the same ContextMenu instance on each call, so the state set by SetMenuType is
        /// what this menu shows.
        /// </summary>
        public ContextMenu GetPopupMenu()
        {
            return popupMenu;
        }

        
        /// <summary>
        /// Recomputes every item's enabled state before the menu is shown. Back and forward follow
        /// the browser history; any menuType not listed leaves the other items but save image
        /// enabled.
        /// </summary>
        public void SetMenuType(long menuType, long editFlags, string imageUrl, string linkUrl, string selectText, string pageUrl, string frameUrl)
        {
            // History state is queried from the browser on every call rather than cached, so back
            // and forward match the page at the moment the menu opens.
            bool bForward = browser.canGoForward();
            bool bBack = browser.canGoBack();
            bool bAllSelect = true;
            bool bCopy = true;
            bool bPaste = true;
            bool bSaveImg = false;
            bool bPrint = true;
            bool bFlush = true;
            bool bViewSource = true;
            // Only the listed values change the defaults. For example, 17 keeps copy enabled but
            // disables paste, while 1 and 5 disable both.
            switch (menuType)
            {
                case 1L:
                    {
                        bCopy = false;
                        bPaste = false;
                        bSaveImg = false;
                    }
                    break;

                case 5L:
                    {
                        bCopy = false;
                        bPaste = false;
                        bSaveImg = false;
                    }
                    break;

                case 9L:
                case 13L:
                    {
                        bCopy = false;
                        bPaste = false;
                        bSaveImg = true;
                        // Stored here so the click handler, which gets no arguments about the
                        // page, can save this image later.
                        ImageUrl = imageUrl;
                    }
                    break;
                case 17L:
                case 21L:
                    {
                        bPaste = false;
                        bSaveImg = false;
                    }
                    break;

            }
            // All nine items are set together, so no enabled state left from a previous call
            // survives.
            SetMenuEnable(bForward, bBack, bAllSelect, bCopy, bPaste, bSaveImg, bPrint, bFlush, bViewSource);

        }

        void MenuItem_Click(object sender, EventArgs e)
        {
            // Forward and back are not rechecked here; they rely on the enabled state set by the
            // last SetMenuType.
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
        private void SetMenuEnable(bool bForward, bool bBack,
                              bool bAllSelect, bool bCopy,
                              bool bPaste, bool bSaveImg,
                              bool bPrint, bool bFlush,
                              bool bViewSource)
        {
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
        /// Offers the last path segment of the URL as the default file name, then streams the image
        /// to the chosen file in 8 KB chunks.
        /// </summary>
        private void SaveAsImage(string imageUrl)
        {
            SaveFileDialog savedialog = new SaveFileDialog();
            // Example: "a/b/pic.png" gives index 3 and file name "pic.png"; with no slash the
            // index is -1 and the whole string is used.
            int index = imageUrl.LastIndexOf('/');
            string FileName = imageUrl.Substring(index + 1);
            savedialog.FileName = FileName;
            // If the dialog is cancelled, nothing is downloaded.
            if (savedialog.ShowDialog() == DialogResult.OK)
            {
                WebClient client = new WebClient();
                Stream stream = client.OpenRead(imageUrl);
                FileStream fstream = new FileStream(savedialog.FileName, FileMode.Create, FileAccess.Write);
                byte[] buffer = new byte[8192];
                int count = 0;
                // Read returns 0 only at the end of the stream, which ends the loop. Each write
                // uses count, so a short final chunk is not padded.
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    fstream.Write(buffer, 0, count);
                }
                stream.Close();
                fstream.Close();
            }

        }

        /// <summary>
        /// Call after Constant.SetLanguage to relabel the existing items; enabled states and event
        /// hooks are left untouched.
        /// </summary>
        public void Update()
        {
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
