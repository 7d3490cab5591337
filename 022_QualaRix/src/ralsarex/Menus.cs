/*
 * Builds and maintains the right-click menu for a ChromeWebBrowser. The constructor creates nine
 * items with names and texts from Constant, groups them with separators and sends every click to
 * MenuItem_Click, which calls the matching browser action by comparing the sender. Before the menu
 * is shown, SetMenuType enables or disables items from the browser's history and a numeric menu
 * type. It also remembers the image URL that Save image later downloads through SaveAsImage.
 * Update rewrites the item texts in place and leaves order, handlers and enabled state as they
 * are.
 */
using QualaRix.Common;
using System;

namespace ralsarex
{
    /// <summary>
    /// 右键菜单
    /// </summary>
    class Menus
    {
        /// <summary>
        /// Browser the items act on. It is also asked for its history state each time SetMenuType
        /// runs.
        /// </summary>
        private ChromeWebBrowser browser;
        /// <summary>
        /// Single menu instance built once. GetPopupMenu returns this same object, so its enabled
        /// state is whatever the last SetMenuType call left.
        /// </summary>
        private System.Windows.Forms.ContextMenu popupMenu = new System.Windows.Forms.ContextMenu();
        private System.Windows.Forms.MenuItem mForward = new System.Windows.Forms.MenuItem();
        private System.Windows.Forms.MenuItem mBack = new System.Windows.Forms.MenuItem();
        private System.Windows.Forms.MenuItem mAllSelect = new System.Windows.Forms.MenuItem();
        private System.Windows.Forms.MenuItem mCopy = new System.Windows.Forms.MenuItem();
        private System.Windows.Forms.MenuItem mPaste = new System.Windows.Forms.MenuItem();
        private System.Windows.Forms.MenuItem mSaveImg = new System.Windows.Forms.MenuItem();
        private System.Windows.Forms.MenuItem mPrint = new System.Windows.Forms.MenuItem();
        private System.Windows.Forms.MenuItem mflush = new System.Windows.Forms.MenuItem();
        private System.Windows.Forms.MenuItem mViewSource = new System.Windows.Forms.MenuItem();
        /// <summary>
        /// Image URL from the last SetMenuType call with type 9 or 13. Other types leave it
        /// unchanged but disable Save image.
        /// </summary>
        private string ImageUrl = string.Empty;

        public Menus(ChromeWebBrowser chromeBrowser)
        {
            browser = chromeBrowser;
            //前进
            mForward.Name = Constant.MENU_NAME_FORWARD;
            mForward.Text = Constant.MENU_TEXT_FORWARD;
            //后退
            mBack.Name = Constant.MENU_NAME_BACK;
            mBack.Text = Constant.MENU_TEXT_BACK;
            //全选
            mAllSelect.Name = Constant.MENU_NAME_ALLSELECT;
            mAllSelect.Text = Constant.MENU_TEXT_ALLSELECT;
            //复制
            mCopy.Name = Constant.MENU_NAME_COPY;
            mCopy.Text = Constant.MENU_TEXT_COPY;
            //粘贴
            mPaste.Name = Constant.MENU_NAME_PASTE;
            mPaste.Text = Constant.MENU_TEXT_PASTE;
            //保存图片
            mSaveImg.Name = Constant.MENU_NAME_SAVEIMG;
            mSaveImg.Text = Constant.MENU_TEXT_SAVEIMG;
            //打印
            mPrint.Name = Constant.MENU_NAME_PRINT;
            mPrint.Text = Constant.MENU_TEXT_PRINT;
            //刷新
            mflush.Name = Constant.MENU_NAME_FLUSH;
            mflush.Text = Constant.MENU_TEXT_FLUSH;
            //查看源代码
            mViewSource.Name = Constant.MENU_NAME_VIEWSOURCE;
            mViewSource.Text = Constant.MENU_TEXT_VIEWSOURCE;
            //将菜单集合添加到popupMenu中
            popupMenu.MenuItems.Add(mForward);
            popupMenu.MenuItems.Add(mBack);
            // Adding the string "-" makes WinForms insert a separator line. Separators get no
            // click handler below.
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
            //添加菜单点击事件
            mForward.Click += new EventHandler(MenuItem_Click);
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
        /// 获取菜单
        /// </summary>
        /// <returns></returns>
        public System.Windows.Forms.ContextMenu GetPopupMenu()
        {
            return this.popupMenu;
        }

        /// <summary>
        /// 重新设置菜单种类
        /// </summary>
        /// <param name="menuType">菜单类型</param>
        /// <param name="editFlags"></param>
        /// <param name="imageUrl">图片链接地址</param>
        /// <param name="linkUrl">超链接地址</param>
        /// <param name="selectText">选择的文字</param>
        /// <param name="pageUrl">页面地址</param>
        /// <param name="frameUrl">子页面地址</param>
        public void SetMenuType(long menuType, long editFlags, string imageUrl, string linkUrl, string selectText, string pageUrl, string frameUrl)
        {
            // Forward and back follow the browser's history alone, and no menu type changes them.
            var forward = browser.canGoForward();//是否可前进
            var back = browser.canGoBack();//是否可返回
            bool boolAllSelect = true;
            bool boolCopy = true;
            bool boolPaste = true;
            bool boolSaveImg = false;
            bool boolPrint = true;
            bool boolFlush = true;
            bool boolViewSource = true;

            // A menu type not listed here leaves every item except forward, back and Save image
            // enabled.
            switch (menuType)
            {
                // Traced: type 9 gives Copy and Paste off, Save image on and ImageUrl set. Type 17
                // gives Copy on, with Paste and Save image off. Type 1 or 5 gives Copy, Paste and
                // Save image all off.
                case 1L:
                    boolCopy = false;
                    boolPaste = false;
                    boolSaveImg = false;
                    break;
                case 5L:
                    boolCopy = false;
                    boolPaste = false;
                    boolSaveImg = false;
                    break;
                case 9L:
                case 13L:
                    boolCopy = false;
                    boolPaste = false;
                    boolSaveImg = true;
                    // Kept for the later click, since MenuItem_Click receives no URL of its own.
                    ImageUrl = imageUrl;
                    break;
                case 17L:
                case 21L:
                    boolPaste = false;
                    boolSaveImg = false;
                    break;
            }
            // All nine Enabled flags are rewritten on every call, so nothing carries over from the
            // previous menu type.
            SetMenuEnable(forward, back, boolAllSelect, boolCopy, boolPaste, boolSaveImg, boolPrint, boolFlush, boolViewSource);
        }

        private void MenuItem_Click(object sender, EventArgs e)
        {
            // Each branch forwards to one browser call. Only Save image goes through SaveAsImage,
            // using the URL remembered by SetMenuType.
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
            else if (sender == mPrint)//打印
            {
                browser.Print();
            }
            else if (sender == mViewSource)//查看源
            {
                browser.ViewSource();
            }
        }

        /// <summary>
        /// Sets the nine Enabled flags in the same order as the fields. SetMenuType is its only
        /// caller in this class.
        /// </summary>
        private void SetMenuEnable(bool bForward, bool bBack, bool bAllSelect, bool bCopy, bool bPaste, bool bSaveImg, bool bPrint, bool bFlush, bool bViewSource)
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
        /// 保存为图片
        /// </summary>
        /// <param name="imageUrl"></param>
        private void SaveAsImage(string imageUrl)
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();//创建文件保存对话框
            // The suggested file name is the text after the last '/', so a/b/pic.png gives
            // pic.png. With no '/', LastIndexOf returns -1 and the whole string is kept.
            int start = imageUrl.LastIndexOf('/');
            string fileName = imageUrl.Substring(start + 1);
            saveFileDialog.FileName = fileName;

            // Nothing is downloaded unless the user confirms the dialog. Cancelling simply
            // returns.
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                System.Net.WebClient client = new System.Net.WebClient();
                // WebClient.OpenRead fetches the URL as a stream, and the response is copied to
                // the chosen file piece by piece instead of being read into memory at once.
                System.IO.Stream sm = client.OpenRead(imageUrl);
                System.IO.FileStream fs = new System.IO.FileStream(saveFileDialog.FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                // Copies in 8 KB chunks, writing only the bytes each Read returned, until Read
                // returns 0 at the end of the stream.
                byte[] bys = new byte[1024 * 8];
                int length;

                while ((length = sm.Read(bys, 0, bys.Length)) > 0)
                {
                    fs.Write(bys, 0, length);
                }
                sm.Close();
                fs.Close();
            }
        }

        /// <summary>
        /// 更新语言
        /// </summary>
        public void Update()
        {
            //前进
            mForward.Name = Constant.MENU_NAME_FORWARD;
            // Repeats the constructor's assignments, so the existing items take whatever values
            // Constant holds now. Order, handlers and Enabled flags are not touched.
            mForward.Text = Constant.MENU_TEXT_FORWARD;
            //后退
            mBack.Name = Constant.MENU_NAME_BACK;
            mBack.Text = Constant.MENU_TEXT_BACK;
            //全选
            mAllSelect.Name = Constant.MENU_NAME_ALLSELECT;
            mAllSelect.Text = Constant.MENU_TEXT_ALLSELECT;
            //复制
            mCopy.Name = Constant.MENU_NAME_COPY;
            mCopy.Text = Constant.MENU_TEXT_COPY;
            //粘贴
            mPaste.Name = Constant.MENU_NAME_PASTE;
            mPaste.Text = Constant.MENU_TEXT_PASTE;
            //保存图片
            mSaveImg.Name = Constant.MENU_NAME_SAVEIMG;
            mSaveImg.Text = Constant.MENU_TEXT_SAVEIMG;
            //打印
            mPrint.Name = Constant.MENU_NAME_PRINT;
            mPrint.Text = Constant.MENU_TEXT_PRINT;
            //刷新
            mflush.Name = Constant.MENU_NAME_FLUSH;
            mflush.Text = Constant.MENU_TEXT_FLUSH;
            //查看源代码 
            mViewSource.Name = Constant.MENU_NAME_VIEWSOURCE;
            mViewSource.Text = Constant.MENU_TEXT_VIEWSOURCE;
        }
    }
}
