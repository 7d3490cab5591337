/*
 * Holds the context menu's labels and item names as mutable static strings shared across the
 * program. SetLanguage rewrites only the text fields, for Chinese or English, and leaves the names
 * as they are. Menus copies these values when it is built and again in its Update, so a language
 * change shows only after one of those runs.
 */
using System.Drawing;



namespace ralsarex
{
    class Constant
    {

        /// <summary>
        /// The initial texts equal those set by the Chinese case, so the menu starts in Chinese
        /// until SetLanguage picks English.
        /// </summary>
        public static string MENU_TEXT_FORWARD = "前进";
        public static string MENU_NAME_FORWARD = "menuForward";
        public static string MENU_TEXT_BACK = "返回";
        public static string MENU_NAME_BACK = "menuBack";
        public static string MENU_TEXT_ALLSELECT = "全选";
        /// <summary>
        /// Unlike the other names, this one contains a space and has no menu prefix; Menus assigns
        /// it as given.
        /// </summary>
        public static string MENU_NAME_ALLSELECT = "all select";
        public static string MENU_TEXT_COPY = "复制";
        public static string MENU_NAME_COPY = "menuCopy";
        public static string MENU_TEXT_PASTE = "粘贴";
        public static string MENU_NAME_PASTE = "menuPaste";
        public static string MENU_TEXT_SAVEIMG = "保存图片";
        public static string MENU_NAME_SAVEIMG = "menuSaveImg";
        public static string MENU_TEXT_PRINT = "打印";
        public static string MENU_NAME_PRINT = "menuPrint";
        public static string MENU_TEXT_FLUSH = "刷新";
        public static string MENU_NAME_FLUSH = "menuFlush";
        public static string MENU_TEXT_VIEWSOURCE = "查看源码";
        public static string MENU_NAME_VIEWSOURCE = "menuViewSource";

        public static void SetLanguage(BrowserLanguage language)
        {
            // Any other BrowserLanguage value matches no case and keeps whatever texts were set
            // last.
            switch (language)
            {
                case BrowserLanguage.Chinese:
                    {
                        MENU_TEXT_FORWARD = "前进";
                        MENU_TEXT_BACK = "返回";
                        MENU_TEXT_ALLSELECT = "全选";
                        MENU_TEXT_COPY = "复制";
                        MENU_TEXT_PASTE = "粘贴";
                        MENU_TEXT_SAVEIMG = "保存图片";
                        MENU_TEXT_PRINT = "打印";
                        MENU_TEXT_FLUSH = "刷新";
                        MENU_TEXT_VIEWSOURCE = "查看源码";
                    }
                    break;
                case BrowserLanguage.English:
                    {
                        MENU_TEXT_FORWARD = "Forward";
                        MENU_TEXT_BACK = "Back";
                        MENU_TEXT_ALLSELECT = "Select All";
                        MENU_TEXT_COPY = "Copy";
                        MENU_TEXT_PASTE = "Paste";
                        MENU_TEXT_SAVEIMG = "Save Image";
                        MENU_TEXT_PRINT = "Print";
                        MENU_TEXT_FLUSH = "Reload";
                        MENU_TEXT_VIEWSOURCE = "View Source";
                    }
                    break;
            }
        }
    }
}
