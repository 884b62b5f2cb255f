/*
 * Builds a vertical menu in a grey frame from the given items, one row per item, each row a white
 * icon and a white title. Tapping a row raises BeforeMenuCommand, runs that item's Command, then
 * raises AfterMenuCommand, and both events get the tapped MenuItem as sender. Thin white lines
 * separate the rows, so n items give n−1 separators.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.dallato.app
{
    public class MenuItem
    {
        public AweIcon Icon { get; set; }
        public string Title { get; set; }

        /// <summary>
        /// Executed with a null parameter when the item's row is tapped.
        /// </summary>
        public Command Command { get; set; }
    }

    public partial class MenuPane : Frame
    {
        public event EventHandler BeforeMenuCommand;
        public event EventHandler AfterMenuCommand;

        public MenuPane(List<MenuItem> menus)
        {
            InitializeComponent();
            this.Padding = 0;
            this.BackgroundColor = Color.FromHex("#7f7f7f");
            StackLayout sl = new StackLayout() { Orientation = StackOrientation.Vertical, Spacing = 10, Padding = new Thickness(15, 10, 15, 10) };

            // Counts rows from 1 so the check below can spot the last item. With 3 items,
            // separators follow rows 1 and 2 but not row 3, where index equals Count.
            int index = 0;
            foreach (MenuItem mi in menus)
            {
                index = index + 1;
                StackLayout sl2 = new StackLayout() { Orientation = StackOrientation.Horizontal, Spacing = 15, Padding = new Thickness(10, 0, 10, 0) , VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.StartAndExpand};
                sl2.Children.Add(new FontAwesomeLabel() { VerticalOptions = LayoutOptions.CenterAndExpand, FontName = FontName.fontcustom, Icon = mi.Icon, FontSize = 22, TextColor = Color.White });
                sl2.Children.Add(new Label() { VerticalOptions = LayoutOptions.CenterAndExpand, Text = mi.Title, FontSize = 18, TextColor = Color.White });
                sl2.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(() => {
                        // The events are read at tap time, so handlers added after construction
                        // still run.
                        if (BeforeMenuCommand != null)
                        {
                            BeforeMenuCommand(mi, new EventArgs());
                        }
                        mi.Command.Execute(null);
                        if (AfterMenuCommand != null)
                        {
                            AfterMenuCommand(mi, new EventArgs());
                        }
                    }
                    )
                });

                sl.Children.Add(sl2);

                if (index < menus.Count)
                {
                    sl.Children.Add(new StackLayout() { BackgroundColor = Color.White, HeightRequest = 0.5, HorizontalOptions = LayoutOptions.FillAndExpand });
                }
            }

            this.Content = sl;

        }
    }
}
