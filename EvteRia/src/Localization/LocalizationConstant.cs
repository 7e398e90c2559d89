/*
 * Collects text shared across windows: the application's display name, the token that marks where
 * that name goes in translated strings, and common button and status words. Every member is a
 * static getter, so each read fetches the current value from lang or AppTools and nothing is
 * cached here. HelpSubMenu uses AppNameLangPlaceHolder to put AppName into its help captions.
 */
using EvteRia.Utilities;

namespace EvteRia.Localization
{
    public class LocalizationConstant : BaseLocalization
    {
        /// <summary>
        /// Read from AppTools.AppNameForDisplay, not from lang, so there is no lang key to edit for
        /// this text.
        /// </summary>
        public static string AppName
        {
            get
            {
                return AppTools.AppNameForDisplay;
            }
        }

        /// <summary>
        /// Translations must contain this token exactly as written, braces and case included,
        /// because string.Replace matches ordinally; a translation spelling it {appname} keeps the
        /// token visible. For example, "About {AppName}" becomes "About " followed by AppName.
        /// </summary>
        public static string AppNameLangPlaceHolder
        {
            get
            {
                return "{AppName}";
            }
        }

        /// <summary>
        /// The Button* members map one to one onto Constant_Button* keys, so adding a caption means
        /// adding both the key and a getter here.
        /// </summary>
        public static string ButtonCancel
        {
            get
            {
                return lang.Constant_ButtonCancel;
            }
        }
        public static string ButtonOk
        {
            get
            {
                return lang.Constant_ButtonOk;
            }
        }
        public static string ButtonYes
        {
            get
            {
                return lang.Constant_ButtonYes;
            }
        }
        public static string ButtonNo
        {
            get
            {
                return lang.Constant_ButtonNo;
            }
        }
        public static string ButtonClose
        {
            get
            {
                return lang.Constant_ButtonClose;
            }
        }
        public static string ButtonSet
        {
            get
            {
                return lang.Constant_ButtonSet;
            }
        }
        public static string ButtonRefresh
        {
            get
            {
                return lang.Constant_ButtonRefresh;
            }
        }
        public static string ButtonExit
        {
            get
            {
                return lang.Constant_ButtonExit;
            }
        }
        public static string ButtonSave
        {
            get
            {
                return lang.Constant_ButtonSave;
            }
        }
        public static string ButtonSaveAs
        {
            get
            {
                return lang.Constant_ButtonSaveAs;
            }
        }
        public static string ButtonUpdate
        {
            get
            {
                return lang.Constant_ButtonUpdate;
            }
        }
        public static string ButtonDelete
        {
            get
            {
                return lang.Constant_ButtonDelete;
            }
        }
        public static string ButtonNew
        {
            get
            {
                return lang.Constant_ButtonNew;
            }
        }
        public static string ButtonLoad
        {
            get
            {
                return lang.Constant_ButtonLoad;
            }
        }
        public static string ButtonSelect
        {
            get
            {
                return lang.Constant_ButtonSelect;
            }
        }
        /// <summary>
        /// Connect through Print have no Button prefix but read Constant_* keys in the same way.
        /// </summary>
        public static string Connect
        {
            get
            {
                return lang.Constant_Connect;
            }
        }
        public static string Disconnect
        {
            get
            {
                return lang.Constant_Disconnect;
            }
        }
        /// <summary>
        /// SystemSubMenu also reads Constant_Online and Constant_Offline directly and fills them
        /// into the communication menu text, so editing these keys changes that menu item too.
        /// </summary>
        public static string Online
        {
            get
            {
                return lang.Constant_Online;
            }
        }
        public static string Offline
        {
            get
            {
                return lang.Constant_Offline;
            }
        }
        public static string Second
        {
            get
            {
                return lang.Constant_Second;
            }
        }
        public static string Print
        {
            get
            {
                return lang.Constant_Print;
            }
        }
    }
}
