/*
 * Builds a search bar: a coloured strip, padded by UIConstants values, holding a shadowless Frame
 * 32 units high. Inside the Frame, a horizontal stack shows a search icon glyph followed by a
 * borderless DallatoEntry with a search placeholder. The entry is kept in a field, while the rest
 * of the tree exists only as nested initializers assigned to Content.
 */
using Xamarin.Forms;
using XLabs.Forms;

namespace com.dallato.app
{
    public class SearchBar : ContentView
    {
        DallatoEntry entrySearch;
        public SearchBar()
        {
            // This font family name is passed to Font.OfSize with the Medium named size for the
            // entry text.
            string font="Open 24 Display St";
            // With no border and the same background colour as the Frame, the entry blends into
            // the Frame, which supplies the visible box.
            entrySearch = new DallatoEntry
            {
                Font = Font.OfSize(font, NamedSize.Medium),
                Placeholder = "搜索",
                HasBorder = false,
                BackgroundColor = UIConstants.Color_Background,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = UIConstants.Instance.Color_SearchBar_TextColor
            };

            // The left and right padding share one UIConstants value, while the top and bottom
            // padding come from separate values.
            var slRoot = new StackLayout
            {
                BackgroundColor = UIConstants.Instance.Color_SearchBar_Background,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(UIConstants.Instance.Width_SearchBar_PaddingLeftRight,
                                                UIConstants.Instance.Height_SearchBar_Padding_Top,
                                                UIConstants.Instance.Width_SearchBar_PaddingLeftRight,
                                                UIConstants.Instance.Height_SearchBar_Padding_Bottom),
                Children =
                {
                    new Frame
                    {
                        // The Frame's 10-unit side padding keeps the icon and the text off its
                        // edges.
                        HasShadow=false,
                        Padding=new Thickness(10,0,10,0),
                        BackgroundColor=UIConstants.Color_Background,
                        HeightRequest=32,
                        HorizontalOptions=LayoutOptions.FillAndExpand,
                        Content = new StackLayout
                        {
                            HorizontalOptions=LayoutOptions.FillAndExpand,
                            VerticalOptions=LayoutOptions.FillAndExpand,
                            Orientation=StackOrientation.Horizontal,
                            Spacing=0,
                            Children =
                            {
                                new  FontAwesomeLabel
                                {
                                    // The icon stays at its natural width at the start, and with
                                    // zero spacing the entry's FillAndExpand takes the rest of the
                                    // row right after it.
                                    HorizontalOptions=LayoutOptions.Start,
                                    VerticalOptions=LayoutOptions.CenterAndExpand,
                                    Icon = AweIcon.搜索,
                                    FontName=FontName.fontcustom,
                                    TextColor=UIConstants.Instance.Color_SearchBar_TextColor,
                                    FontSize=20
                                },
                                entrySearch
                            }
                        }
                        
                        
                        
                    }
                        
                }
                
            };


            this.Content = slRoot;
        }
    }
}
