/*
 * Builds a pop-up menu with three tappable items, each an icon over a caption, in a horizontal row
 * above a close glyph, anchored to the bottom of its parent. Every item's tap handler hides the
 * modal through AlertService. The send-notice item checks that the user has at least one project
 * before pushing a message page. The group-call item only shows a notice. The create-project item
 * pushes the project-creation page.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using com.dallato.app.Service;
using com.dallato.app.Pages.Message;
using com.dallato.app.Po;
using com.dallato.app.Pages;
using com.dallato.app.Pages.Projects;

namespace com.dallato.app
{
    public class MainMenu : ContentView
    {
        /// <summary>
        /// Each item pairs a custom-font icon at size 46, in the navigation bar colour, with a
        /// 12-point grey caption; the constructor places each pair in that item's own vertical
        /// stack.
        /// </summary>
        Label iconSendNotice = new FontAwesomeLabel() { HorizontalOptions = LayoutOptions.CenterAndExpand, Icon = AweIcon.发通知_弹出菜单, FontSize = 46, TextColor = UIConstants.Instance.COLOR_NavigatorBar_Background , FontName = FontName.fontcustom };
        Label lbSendNotice = new Label() { Text = "发通知", FontSize = 12, HorizontalOptions = LayoutOptions.CenterAndExpand, TextColor = Color.FromHex("#9b9b9f")};

        Label iconTeleconf = new FontAwesomeLabel() { HorizontalOptions = LayoutOptions.CenterAndExpand, Icon = AweIcon.群组电话_弹出菜单, FontSize = 46, TextColor = UIConstants.Instance.COLOR_NavigatorBar_Background , FontName = FontName.fontcustom };
        Label lbTeleconf = new Label() { Text = "群组电话", FontSize = 12, HorizontalOptions = LayoutOptions.CenterAndExpand, TextColor = Color.FromHex("#9b9b9f") };

        Label iconCreateProject = new FontAwesomeLabel() { HorizontalOptions = LayoutOptions.CenterAndExpand, Icon = AweIcon.创建项目_弹出菜单, FontSize = 46, TextColor = UIConstants.Instance.COLOR_NavigatorBar_Background , FontName = FontName.fontcustom };
        Label lbCreateProject = new Label() { Text = "建立项目", FontSize = 12, HorizontalOptions = LayoutOptions.CenterAndExpand, TextColor = Color.FromHex("#9b9b9f") };

        public MainMenu()
        {
            // Fifty units of side padding and 20 below, with EndAndExpand, keep the menu inset and
            // pushed to the bottom of whatever hosts it.
            this.Padding = new Thickness(50, 0, 50, 20);
            this.HorizontalOptions = LayoutOptions.FillAndExpand;
            this.VerticalOptions = LayoutOptions.EndAndExpand;

            var slRoot = new StackLayout
            {
                Padding=0,
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            var iconClose = new FontAwesomeLabel()
            {
                FontName = FontName.fontcustom,
                Icon = AweIcon.X,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.End,
                FontSize = 28
            };
            // The 120-unit bottom padding inside this 80-high row lifts the three items well clear
            // of the close glyph added below it.
            var slMenuRoot = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HeightRequest = 80,
                Padding=new Thickness(0,0,0,120)
            };



            // All three item stacks are 50 wide; Start, CenterAndExpand and End on the three
            // stacks place them at the left, middle and right of the row.
            var slSendNotice = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Padding=new Thickness(0,0,0,0),
                Spacing = 1,
                WidthRequest = 50
            };
            slSendNotice.Children.Add(iconSendNotice);
            slSendNotice.Children.Add(lbSendNotice);
            slSendNotice.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // The modal is hidden first, so the menu closes even when the project check
                    // below returns early.
                    AlertService.Instance.HideModal();

                    // An empty project list brings up an alert asking the user to create or join a
                    // project first, and no page is pushed.
                    if (ProjectService.Instance.GetMyProjects(0).ToList().Count <= 0)
                    {
                        AppHelper.HomePage.DisplayAlert("提示", "请先创建或加入一个项目", "确定");
                        return;
                    }

                    // The message page is taken from a MessageExtentions built with 0 and pushed
                    // through AppHelper.
                    Page fmMessage = new MessageExtentions(0).Page;
                    AppHelper.PushPage(fmMessage, false);
                })
            });

            var slTeleConferenceFrame = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(0, 0, 0, 0),
                Spacing = 1,
                WidthRequest = 50
            };
            slTeleConferenceFrame.Children.Add(iconTeleconf);
            slTeleConferenceFrame.Children.Add(lbTeleconf);
            slTeleConferenceFrame.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    AlertService.Instance.HideModal();

                    // Any exception from showing the alert is logged through Logger.Debug instead
                    // of leaving the tap command.
                    try
                    {
                        // This item opens nothing; it only announces that the feature is still in
                        // development.
                        AppHelper.HomePage.DisplayAlert("提示", "功能正在开发中,敬请期待...", "确定");
                    }
                    catch (Exception ex)
                    {
                        Logger.Debug(ex.Message);
                    }
                })
            });

            var slCreateProject = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Padding = new Thickness(0, 0, 0, 0),
                Spacing = 1,
                WidthRequest = 50
            };
            slCreateProject.Children.Add(iconCreateProject);
            slCreateProject.Children.Add(lbCreateProject);
            slCreateProject.GestureRecognizers.Add(
                new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        // Unlike the other two items, this one pushes its page before hiding the
                        // modal.
                        var page = new CreateProjectExtentions();
                        AppHelper.PushPage(page.Page, false);
                        
                        AlertService.Instance.HideModal();
                    })
                });

            // The order of adding sets the left-to-right order of the items.
            slMenuRoot.Children.Add(slSendNotice);
            slMenuRoot.Children.Add(slTeleConferenceFrame);
            slMenuRoot.Children.Add(slCreateProject);

            // The item row goes in first, so the close glyph is stacked beneath it.
            slRoot.Children.Add(slMenuRoot);
            slRoot.Children.Add(iconClose);

            this.Content = slRoot;
        }
    }
}
