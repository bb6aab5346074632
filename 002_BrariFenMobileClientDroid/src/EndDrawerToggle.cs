/*
 * Puts a drawer toggle button at the end side of a toolbar and keeps its arrow icon in step with
 * the drawer that opens from the end. Taps open or close that drawer. As a drawer listener, its
 * slide, open and close callbacks move the icon's progress between 0 and 1 and switch its
 * accessibility description. The constructor does not register the listener, so the caller must
 * add it to the DrawerLayout and call SyncState for the icon to follow the drawer.
 */
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Platforms.Android;
using AndroidX.Core.View;
using Android.Content;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using BrariFen.Mobile.Client.Core.ViewModels;
using MvvmCross.Plugin.Messenger;
using AndroidX.Fragment.App;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.DrawerLayout.Widget;
using Android.Runtime;
using AndroidX.AppCompat.Graphics.Drawable;
using Java.Lang;
using System;
using static AndroidX.DrawerLayout.Widget.DrawerLayout;

namespace BrariFen.Mobile.Client.Droid
{
    public class EndDrawerToggle : Java.Lang.Object, AndroidX.DrawerLayout.Widget.DrawerLayout.IDrawerListener
    {
        private DrawerLayout drawerLayout;

        private DrawerArrowDrawable arrowDrawable;
        private AndroidX.AppCompat.Widget.AppCompatImageButton toggleButton;

        private string openDrawerContentDesc;
        private string closeDrawerContentDesc;

        public EndDrawerToggle(Activity activity, DrawerLayout drawerLayout, AndroidX.AppCompat.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            this.drawerLayout = drawerLayout;            
            this.openDrawerContentDesc = activity.GetString(openDrawerContentDescRes);
            this.closeDrawerContentDesc = activity.GetString(closeDrawerContentDescRes);


            arrowDrawable = new DrawerArrowDrawable(toolbar.Context);
            arrowDrawable.Direction = DrawerArrowDrawable.ArrowDirectionEnd;

            // Styled like the toolbar's navigation button and laid out with end gravity inside the
            // toolbar.
            toggleButton = new AndroidX.AppCompat.Widget.AppCompatImageButton(toolbar.Context, null, Resource.Attribute.toolbarNavigationButtonStyle);
            toolbar.AddView(toggleButton, new AndroidX.AppCompat.Widget.Toolbar.LayoutParams((int)GravityFlags.End));
            toggleButton.SetImageDrawable(arrowDrawable);
            toggleButton.Click += ToggleButton_Click;
        }

        private void ToggleButton_Click(object sender, System.EventArgs e)
        {
            Toggle();
        }

        /// <summary>
        /// Snaps the icon straight to 1 or 0 from the drawer's current state.
        /// </summary>
        public void SyncState()
        {
            if (this.drawerLayout.IsDrawerOpen((int)GravityFlags.End))
            {
                SetPosition(1);
            }
            else
            {
                SetPosition(0);
            }
        }

        public void Toggle()
        {
            if (this.drawerLayout.IsDrawerOpen((int)GravityFlags.End))
            {
                this.drawerLayout.CloseDrawer((int)GravityFlags.End);
            }
            else
            {
                this.drawerLayout.OpenDrawer((int)GravityFlags.End);
            }
        }

        /// <summary>
        /// Only the end values 0 and 1 change the mirror and the description; values in between
        /// just move the progress. Mid-slide, the icon therefore keeps the orientation and
        /// description of the last fully open or closed state.
        /// </summary>
        public void SetPosition(float position)
        {
            if (position == 1)
            {
                arrowDrawable.SetVerticalMirror(true);
                toggleButton.ContentDescription = closeDrawerContentDesc;
            }
            else if (position == 0)
            {
                arrowDrawable.SetVerticalMirror(false);
                toggleButton.ContentDescription = openDrawerContentDesc;
            }

            arrowDrawable.Progress = position;
        }

        public void OnDrawerSlide(View drawerView, float slideOffset)
        {
            // Clamped to the range 0 to 1, so 1.2 becomes 1 and -0.1 becomes 0, and an exact end
            // value also updates the mirror and description.
            SetPosition(System.Math.Min(1.0f, System.Math.Max(0, slideOffset)));
        }

        public void OnDrawerOpened(View drawerView)
        {
            SetPosition(1.0f);
        }

        public void OnDrawerClosed(View drawerView)
        {
            SetPosition(0);
        }

        /// <summary>
        /// State changes need no handling, because the slide, open and close callbacks already set
        /// the icon.
        /// </summary>
        public void OnDrawerStateChanged(int newState)
        {

        }
    }
}
