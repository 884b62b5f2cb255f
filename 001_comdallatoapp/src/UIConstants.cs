/*
 * Holds the app's shared colours and sizes as public instance fields on one object reached through
 * Instance, grouped by element: navigator bar, project tabs, person editor, title bar, search bar
 * and split bar. Two statics, the background and splitter colours, are copied into person-editor
 * fields when that object is built.
 */
using Xamarin.Forms;

namespace com.dallato.app
{
    public class UIConstants
    {

        /// <summary>
        /// The constructor is public, so more instances can be made, and each gets its own copy of
        /// every instance field, separate from Instance.
        /// </summary>
        public UIConstants()
        {
        }

        public static UIConstants Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// These fields are mutable, so a change made through Instance is seen by every later
        /// reader.
        /// </summary>
        public Color COLOR_NavigatorBar_Menu = Color.FromHex("#64a0d7");


        public Color COLOR_NavigatorBar_NoActive = Color.FromHex("#9f9fa3");

        public Color COLOR_NavigatorBar_Active = Color.FromHex("#ffffff");

        public Color COLOR_NavigatorBar_Background = Color.FromHex("#3f3f46");

        public Color Color_Project_Tab_Active = Color.FromHex("#64a0d7");

        public Color Color_Project_Tab_NoActive = Color.FromHex("#d7d7d9");

        public Color Color_PersonEditor_Title = Color.FromHex("#484646");

        public Color Color_PersonEditor_Value = Color.FromHex("#888888");

        /// <summary>
        /// Copies the static value at construction. Color is a struct, so assigning
        /// Color_Background later does not change this field.
        /// </summary>
        public Color Color_PersonEditor_Background = Color_Background;

        public Color Color_PersonEditor_Splitter = Color_Splitter;


        public double Height_PersonEditor_SplitterHeight = 0.8f;

        public double Height_PersonEditor_Padding_Top = 6;
        public double Height_PersonEditor_Padding_Bottom = 6;

        public double Width_PersonEditor_Padding_Right = 5;
        public double Width_PersonEditor_Padding_Left = 15;


        /// <summary>
        /// Static, so it is read as UIConstants.Color_Background rather than through Instance.
        /// </summary>
        public static Color Color_Background = Color.White;
        public static Color Color_Splitter = Color.FromHex("#E6E6E6");

        /// <summary>
        /// Must stay below Color_Background and Color_Splitter, because static initializers run in
        /// text order and the constructor copies those two; placed above them, the copies would be
        /// unset.
        /// </summary>
        static UIConstants instance = new UIConstants();

        public Color Color_TitleBar_Title = Color.FromHex("#37373e");

        public Color Color_TitleBar_Cancel = Color.FromHex("#9b9b9f");

        public Color Color_TitleBar_Confirm = Color.FromHex("#80b0dc");

        public Color Color_TitleBar_Submiting = Color.Gray;

        public Color Color_TitleBar_Background = Color.White;

        /// <summary>
        /// Same hex as the static Color_Splitter but a separate field, so changing one leaves the
        /// other as it was.
        /// </summary>
        public Color Color_TitleBar_Splitter = Color.FromHex("#E6E6E6");


        public double Height_TitleBar_SplitterHeight = 1;

        public double Height_TitleBar = 50;
        public double FontSize_TitleBar_Title = 18;
        public double FontSize_TitleBar_Button = 20;

        public double Width_TitleBar_Button = 100;

        public double Width_TitleBar_PaddingLeftRight = 10;
        public double Height_TitleBar_Padding_Top = 5;
        public double Height_TitleBar_Padding_Bottom = 6;

        public double FontSize_TitleBar_LeftLabel = 24;

        public Color Color_SearchBar_Background = Color.FromHex("#e1e1e1");
        public Color Color_SearchBar_TextColor = Color.FromHex("#bfbfbf");
        public double Height_SearchBar_Padding_Top = 11;
        public double Height_SearchBar_Padding_Bottom = 11;

        public double Width_SearchBar_PaddingLeftRight = 10;

        public double Height_SplitBar = 12;

        public Color Color_SplitBar_Background = Color.FromHex("#f0f0f0");
    }
}
