/*
 * Drives a question-and-answer page that behaves like an accordion: ten handlers each toggle one
 * of ten answer views, showing the chosen one and hiding the other nine, and tapping the contact
 * element opens a fixed web address in the platform browser. The page keeps no state of its own
 * beyond the IsVisible values of the ten views, which each toggle handler reads and writes
 * directly. The tap path works only after the constructor has attached its recognizer.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FAQView : ContentPage
    {
        public FAQView()
        {
            // Builds the elements declared in the page markup, including contact, so it must run
            // before contact is used below.
            InitializeComponent();

            // The recognizer lets the contact element react to a tap; the lambda ignores its
            // sender and arguments and just forwards to TapMe.
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                //Code you want to execute on label tap
                TapMe();
            };
            // Each construction adds exactly one recognizer, so one tap calls TapMe once per page
            // instance.
            contact.GestureRecognizers.Add(tap);
        }


        private void TapMe()
        {
            // Device.OpenUri hands the address to the platform to open; it returns nothing, so the
            // page neither waits for nor checks the outcome.
            Device.OpenUri(new Uri("https://www.resultcheck.example/verification/"));
        }


        /// <summary>
        /// Toggles answer one. If one is hidden while three is showing, the check fails, so all ten
        /// flags are written, leaving one visible and three hidden. A second call finds one
        /// visible, hides it and returns, so no answer is showing.
        /// </summary>
        private void a_Clicked(object sender, EventArgs e)
        {
            // Closing changes only the chosen view and leaves the other nine as they are; the
            // hide-all step runs only when an answer is opened.
            if (one.IsVisible)
            {
                one.IsVisible = false;
                return;
            }

            // Writing all ten flags, instead of tracking which answer was open, means this method
            // does not depend on the previous state. Adding an eleventh answer would need a line
            // in every handler plus a handler of its own.
            one.IsVisible = true;
            two.IsVisible = false;
            three.IsVisible = false;
            four.IsVisible = false;
            five.IsVisible = false;
            six.IsVisible = false;
            seven.IsVisible = false;
            eight.IsVisible = false;
            nine.IsVisible = false;
            ten.IsVisible = false;
        }

        /// <summary>
        /// Same toggle as a_Clicked, applied to answer two; each handler below follows this pattern
        /// for its own view.
        /// </summary>
        private void b_Clicked(object sender, EventArgs e)
        {
            if (two.IsVisible)
            {
                two.IsVisible = false;
                return;
            }

            one.IsVisible = false;
            two.IsVisible = true;
            three.IsVisible = false;
            four.IsVisible = false;
            five.IsVisible = false;
            six.IsVisible = false;
            seven.IsVisible = false;
            eight.IsVisible = false;
            nine.IsVisible = false;
            ten.IsVisible = false;
        }

        private void c_Clicked(object sender, EventArgs e)
        {
            if (three.IsVisible)
            {
                three.IsVisible = false;
                return;
            }

            one.IsVisible = false;
            two.IsVisible = false;
            three.IsVisible = true;
            four.IsVisible = false;
            five.IsVisible = false;
            six.IsVisible = false;
            seven.IsVisible = false;
            eight.IsVisible = false;
            nine.IsVisible = false;
            ten.IsVisible = false;
        }

        private void d_Clicked(object sender, EventArgs e)
        {
            if (four.IsVisible)
            {
                four.IsVisible = false;
                return;
            }

            one.IsVisible = false;
            two.IsVisible = false;
            three.IsVisible = false;
            four.IsVisible = true;
            five.IsVisible = false;
            six.IsVisible = false;
            seven.IsVisible = false;
            eight.IsVisible = false;
            nine.IsVisible = false;
            ten.IsVisible = false;
        }

        private void e_Clicked(object sender, EventArgs e)
        {
            if (five.IsVisible)
            {
                five.IsVisible = false;
                return;
            }

            one.IsVisible = false;
            two.IsVisible = false;
            three.IsVisible = false;
            four.IsVisible = false;
            five.IsVisible = true;
            six.IsVisible = false;
            seven.IsVisible = false;
            eight.IsVisible = false;
            nine.IsVisible = false;
            ten.IsVisible = false;
        }

        private void f_Clicked(object sender, EventArgs e)
        {
            if (six.IsVisible)
            {
                six.IsVisible = false;
                return;
            }

            one.IsVisible = false;
            two.IsVisible = false;
            three.IsVisible = false;
            four.IsVisible = false;
            five.IsVisible = false;
            six.IsVisible = true;
            seven.IsVisible = false;
            eight.IsVisible = false;
            nine.IsVisible = false;
            ten.IsVisible = false;
        }

        private void g_Clicked(object sender, EventArgs e)
        {
            if (seven.IsVisible)
            {
                seven.IsVisible = false;
                return;
            }

            one.IsVisible = false;
            two.IsVisible = false;
            three.IsVisible = false;
            four.IsVisible = false;
            five.IsVisible = false;
            six.IsVisible = false;
            seven.IsVisible = true;
            eight.IsVisible = false;
            nine.IsVisible = false;
            ten.IsVisible = false;
        }

        private void h_Clicked(object sender, EventArgs e)
        {
            if (eight.IsVisible)
            {
                eight.IsVisible = false;
                return;
            }

            one.IsVisible = false;
            two.IsVisible = false;
            three.IsVisible = false;
            four.IsVisible = false;
            five.IsVisible = false;
            six.IsVisible = false;
            seven.IsVisible = false;
            eight.IsVisible = true;
            nine.IsVisible = false;
            ten.IsVisible = false;
        }

        private void i_Clicked(object sender, EventArgs e)
        {
            if (nine.IsVisible)
            {
                nine.IsVisible = false;
                return;
            }

            one.IsVisible = false;
            two.IsVisible = false;
            three.IsVisible = false;
            four.IsVisible = false;
            five.IsVisible = false;
            six.IsVisible = false;
            seven.IsVisible = false;
            eight.IsVisible = false;
            nine.IsVisible = true;
            ten.IsVisible = false;
        }

        /// <summary>
        /// Toggles answer ten, the last of the set: it either hides ten alone or shows ten and
        /// hides the other nine.
        /// </summary>
        private void j_Clicked(object sender, EventArgs e)
        {
            if (ten.IsVisible)
            {
                ten.IsVisible = false;
                return;
            }

            one.IsVisible = false;
            two.IsVisible = false;
            three.IsVisible = false;
            four.IsVisible = false;
            five.IsVisible = false;
            six.IsVisible = false;
            seven.IsVisible = false;
            eight.IsVisible = false;
            nine.IsVisible = false;
            ten.IsVisible = true;
        }

    }
}
