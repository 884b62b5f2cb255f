/*
 * A frame built from its XAML component. The constructor only removes padding and sets the same
 * grey background that MenuPane uses.
 */
using System;
using com.dallato.app.Model;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.dallato.app
{
    public partial class ProjectRepeater : Frame
    {


        public event EventHandler BeforeMenuCommand;
        public event EventHandler AfterMenuCommand;

        public ProjectRepeater()
        {
            InitializeComponent();

            this.Padding = 0;
            this.BackgroundColor = Color.FromHex("#7f7f7f");
        }
    }
}
