/*
 * A Label that works as a two-state checkbox. A tap flips Checked. The setter stores the flag,
 * pushes it into CheckedProperty and redraws the glyph and colour. The property's change callback
 * sends binding updates back through that same setter, so taps and bound values follow one path.
 */
using Xamarin.Forms;

namespace com.dallato.app
{
    public class DallatoCheckbox : Label
    {
        private bool _checked;
        /// <summary>
        /// Defaults to false and binds two-way, so a bound source sees toggles made by tapping.
        /// </summary>
        public static readonly BindableProperty CheckedProperty =
                BindableProperty.Create<DallatoCheckbox, bool>(
                    editor => editor.Checked, false, BindingMode.TwoWay,
                        propertyChanged: (bindable, oldValue, newValue) => { ((DallatoCheckbox)bindable).Checked = newValue; });

        public DallatoCheckbox()
        {
            // The setter has not run yet, so the unchecked glyph and grey colour are drawn
            // directly to match _checked starting false.
            SetToFalse();

            GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(() => {
                            // Goes through the setter so the glyph, colour and bound value all
                            // update.
                            this.Checked = !this.Checked;
                        })
                        
                    });
        }

		public bool Checked {
			get{ return _checked; }
            set
            {
                // The value is pushed into CheckedProperty too, so a toggle made by tapping reaches
                // a two-way binding; setting the same value again changes nothing.
                _checked = value;
                SetValue(CheckedProperty, value);
                if (_checked)
                {
                    SetToTrue();
                }
                else
                {
                    SetToFalse();
                }
            }
		}

        void SetToFalse()
        {
            this.Text = "○";
            this.TextColor = Color.Gray;
        }
        void SetToTrue()
        {
            this.Text = "●";
            this.TextColor = Color.FromHex("#4e74ef");
        }
    }
}
