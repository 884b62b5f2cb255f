/*
 * Bottom navigation bar built in code: a thin splitter line above a row that holds a Project tab
 * with a message-count badge, a central menu button and a My tab. The selection lives in one
 * field. Both the SelectedPage setter and the tab taps update it and then repaint icons and
 * colours through ChangeTextColorAndImage. Taps raise OnProjectClick, OnMenuClick or OnMyClick
 * after the repaint, so handlers see the new highlight. The menu button raises its event without
 * changing the selection.
 */
using System;
using Xamarin.Forms;

namespace com.dallato.app
{
    public class NavigationControl : ContentView
    {
        /// <summary>
        /// Backing field for SelectedPage; the tap handlers write it directly, bypassing the
        /// property, and then repaint themselves.
        /// </summary>
        PageType selectedPage;

        /// <summary>
        /// Badge laid over the Project icon; its count is set through MessageCount.
        /// </summary>
        MessgeBox messageBox = new MessgeBox();

        /// <summary>
        /// Until a selection is applied, this glyph starts as the active variant in the inactive
        /// colour; ChangeTextColorAndImage sets glyph and colour together. The field is typed as
        /// Label, so that method casts it back to FontAwesomeLabel to change the icon.
        /// </summary>
        Label iconProject = new FontAwesomeLabel
        {
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            Icon = AweIcon.项目_Active,
            FontSize = 20,
            TextColor = UIConstants.Instance.COLOR_NavigatorBar_NoActive,
            FontName = FontName.fontcustom,
        };

        Label lblProject = new Label
        {
            Text = "项目",
            FontSize = 10,
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            TextColor = UIConstants.Instance.COLOR_NavigatorBar_NoActive
        };

        Label iconMenu = new FontAwesomeLabel
        {
            Icon = AweIcon.主菜单按钮,
            FontSize = 38,
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            TextColor = UIConstants.Instance.COLOR_NavigatorBar_Menu,
            FontName = FontName.fontcustom
        };

        Label iconMy = new FontAwesomeLabel
        {
            Icon = AweIcon.我_Active,
            FontSize = 20,
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            TextColor = UIConstants.Instance.COLOR_NavigatorBar_NoActive,
            FontName = FontName.fontcustom
        };

        Label lblMy = new Label
        {
            Text = "我",
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            TextColor = UIConstants.Instance.COLOR_NavigatorBar_NoActive,
            FontSize = 10
        };

        /// <summary>
        /// Setting this from outside repaints at once but raises none of the click events.
        /// </summary>
        public PageType SelectedPage
        {
            get { return this.selectedPage; }
            set
            {
                this.selectedPage = value;
                this.ChangeTextColorAndImage();
            }
        }

        /// <summary>
        /// Write-only; the value goes straight to the badge.
        /// </summary>
        public int MessageCount
        {
            set{ messageBox.MessageCount = value; }
        }

        public event EventHandler OnProjectClick;

        public event EventHandler OnMenuClick;

        public event EventHandler OnMyClick;

        public NavigationControl()
        {
            this.BackgroundColor = UIConstants.Instance.COLOR_NavigatorBar_Background;
            // Fixed bar height of 48, with the content pinned to the top.
            this.HeightRequest = 48;
            this.VerticalOptions = LayoutOptions.Start;
            this.Padding = new Thickness(0, 0, 0 , 0);

            // Half-unit-high strip in the splitter colour, drawn as a divider above the tabs.
            var header = new StackLayout 
            {
                HeightRequest = 0.5,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = UIConstants.Color_Splitter
            };

            var project = new StackLayout {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Spacing = 3,
                WidthRequest = 50,
                Children = {iconProject , lblProject},
            };

            messageBox.MessageCount = 0;

            // The Project tab and its badge share an absolute layout so the badge can overlap the
            // icon; the padding offsets the tab from the left edge and leaves a gap on its right.
            var label = new AbsoluteLayout
            {
                Padding = new Thickness(40, 0 ,45 , 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };
           
            AbsoluteLayout.SetLayoutBounds(project, new Rectangle(0 ,0 ,AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            // Badge box of 20 by 20, placed 30 units right of the tab's origin and 3 units above
            // it, so it covers the icon's top-right corner and can reach above the tab.
            AbsoluteLayout.SetLayoutBounds(messageBox, new Rectangle(30, -3, 20, 20));
            label.Children.Add(project);
            label.Children.Add(messageBox);

			project.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(() =>
				{
                    // The field must be set before repainting, because ChangeTextColorAndImage
                    // reads it to decide which tab to highlight.
                    this.selectedPage = PageType.Project;
					ChangeTextColorAndImage();
					if (this.OnProjectClick != null) this.OnProjectClick(this, new EventArgs());
				})
			}
			);

            var menu = new StackLayout { 
                Orientation = StackOrientation.Vertical, 
                HorizontalOptions=LayoutOptions.CenterAndExpand ,
                VerticalOptions =  LayoutOptions.Center,
                Padding = 0,
                Spacing = 3,
                WidthRequest = 60,
                Children = { iconMenu } };

            menu.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // Repaints with the unchanged selection, so the tab highlight stays as it was
                    // when the menu opens.
                    ChangeTextColorAndImage();
                    if (this.OnMenuClick != null) this.OnMenuClick(this, new EventArgs());
                })
            }
            );

            // The padding mirrors the Project side (40 at the outer edge, 45 toward the centre),
            // so the menu button stays centred between the two tabs.
            var my = new StackLayout
            {
                Orientation = StackOrientation.Vertical ,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Padding = new Thickness(45, 0, 40 , 0),
                Spacing = 1,
                WidthRequest = 50,
                Children = {iconMy, lblMy}
            };

            my.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    this.selectedPage = PageType.My;
                    ChangeTextColorAndImage();
                    if (this.OnMyClick != null) this.OnMyClick(this, new EventArgs());
                })
            }
            );

            var cStack = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0 , 4 , 0 , 6),
                Children = { label , menu , my }
            };

            var stack = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Children = {header  , cStack}
            };

            this.Content = stack;
        }

        /// <summary>
        /// Handles only Project and My, each swapping the active and inactive glyphs and colours
        /// between the two tabs. Any other PageType value leaves the current look unchanged.
        /// </summary>
        void ChangeTextColorAndImage()
        {
            if (this.selectedPage == PageType.Project)
            {
                (iconProject as FontAwesomeLabel).Icon = AweIcon.项目_Active;
                (iconMy as FontAwesomeLabel).Icon = AweIcon.我_NoActive;
                iconProject.TextColor = lblProject.TextColor = UIConstants.Instance.COLOR_NavigatorBar_Active;
                iconMy.TextColor = lblMy.TextColor = UIConstants.Instance.COLOR_NavigatorBar_NoActive;
            }
            else if (this.selectedPage == PageType.My)
            {
                (iconProject as FontAwesomeLabel).Icon = AweIcon.项目_NoActive;
                (iconMy as FontAwesomeLabel).Icon = AweIcon.我_Active;
                iconMy.TextColor = lblMy.TextColor = UIConstants.Instance.COLOR_NavigatorBar_Active;
                iconProject.TextColor = lblProject.TextColor = UIConstants.Instance.COLOR_NavigatorBar_NoActive;
            }

        }
    }

}
