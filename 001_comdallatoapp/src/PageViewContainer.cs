/*
 * Declares a View whose only addition is a bindable Content property holding a Page. The property
 * defaults to null and binds one-way, and the view itself does nothing with the page.
 */
using Xamarin.Forms;

namespace com.dallato.app
{
    public class PageViewContainer:View
    {
        public PageViewContainer()
        {
            
        }

        public Page Content
        {
            get { return (Page)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }


        public static readonly BindableProperty ContentProperty = BindableProperty.Create<PageViewContainer, Page>(
             p => p.Content,null,BindingMode.OneWay

            );

        
    }
}
