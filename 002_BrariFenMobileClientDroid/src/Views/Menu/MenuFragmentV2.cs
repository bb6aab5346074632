/*
 * Drives the navigation drawer's content. It binds an expandable list of menu groups to
 * MenuViewModel.Menu and routes taps on list children, navigation items and footer icons to the
 * view model, closing the drawer through the hosting activity. Footer icons are shown or hidden
 * from MenuViewModel.FooterMenu, once when the view is created and again each time the view model
 * reports a change to that property through a weak subscription. A one-way binding hands the view
 * model's CloseDrawer interaction to this fragment, so the view model can ask for the drawer to
 * close. Long-pressing the version text opens a dialog combining the assembly version with the
 * package's version code.
 */
using System;
using System.Linq;
using System.Reflection;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using BrariFen.Mobile.Client.Core.Service;
using BrariFen.Mobile.Client.Droid.Control;
using BrariFen.Mobile.Client.Droid.Views.Helpers;
using BrariFen.Mobile.Client.Core.ViewModels.Menu;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using MvvmCross.Binding.BindingContext;
using Java.Security;
using System.ComponentModel;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Android.Webkit;
using BrariFen.Mobile.Client.Core.ViewModels.Main;
using Google.Android.Material.Navigation;
using Google.Android.Material.AppBar;

namespace BrariFen.Mobile.Client.Droid.Views.Menu
{
    /// <summary>
    /// Shown inside MainContainerViewModel's content_frame without a back stack entry, so pressing
    /// back does not return to this menu.
    /// </summary>
    [MvxFragmentPresentationAttribute(typeof(MainContainerViewModel), Resource.Id.content_frame, addToBackStack: false)]
    public class MenuFragmentV2 : BaseFragment<MenuViewModel>, NavigationView.IOnNavigationItemSelectedListener, ExpandableListView.IOnGroupClickListener
    {

        private LinearLayout _drawerInHeader;

        private LinearLayout _layout;

        private MvxExpandableListView _expandableLayout;

        /// <summary>
        /// Created in OnCreateView from the list's own templates; it receives the check, expand and
        /// collapse notifications raised by the list.
        /// </summary>
        private DrawerExpandableListAdapter _drawerAdapter;

        private LinearLayout _mvxExpandableMenuLayout;

        /// <summary>
        /// Footer icons; each one is wired to Footer_Click, and its visibility is set by
        /// RefreshFooterMenu.
        /// </summary>
        private ImageView _imgYoutube, _imgTwitter, _imgInsta, _imgFacebook, _imgSpotify, _imgTiktok;

        protected ImageView ImgDrawerArrow { get; private set; }

        /// <summary>
        /// Every view id looked up in OnCreateView must exist in this layout, because each lookup
        /// result is used without a null check.
        /// </summary>
        protected override int FragmentLayoutId
        {
            get
            {
                return Resource.Layout.fragment_menu;
            }
        }

        private NavigationView _navigationView;

        private ImageView _imgEye;

        private TextView _txtVersion;

        public Guid ID = Guid.NewGuid();

        /// <summary>
        /// Holds the weak property-changed subscription, which stays active only while this token
        /// is referenced.
        /// </summary>
        private MvxNotifyPropertyChangedEventSubscription token;
        private IMvxInteraction _closeDrawer;
        /// <summary>
        /// Set by the one-way binding in OnCreateView. The setter detaches from any previous
        /// interaction before attaching to the new one, so a rebind leaves only one handler closing
        /// the drawer. The value must be non-null because it is subscribed to unconditionally.
        /// </summary>
        public IMvxInteraction CloseDrawer
        {
            get
            {
                return _closeDrawer;
            }
            set
            {
                if (_closeDrawer != null) _closeDrawer.Requested -= OnCloseDrawerRequested;

                _closeDrawer = value;
                _closeDrawer.Requested += OnCloseDrawerRequested;
            }
        }

        /// <summary>
        /// Closes the drawer only when the host activity implements IDrawerActivity; otherwise it
        /// does nothing.
        /// </summary>
        private void OnCloseDrawerRequested(object sender, EventArgs e)
        {
            (Activity as IDrawerActivity)?.DrawerLayout.CloseDrawers();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            _navigationView = view.FindViewById<NavigationView>(Resource.Id.nav_view);
            // Taps on navigation items come back to OnNavigationItemSelected.
            _navigationView.SetNavigationItemSelectedListener(this);

            FrameLayout navContainer = view.FindViewById<FrameLayout>(Resource.Id.nav_container);
            // A new LayoutTransition is installed here so that its Changing type can be enabled
            // further down.
            navContainer.LayoutTransition = new LayoutTransition();
            _expandableLayout = view.FindViewById<MvxExpandableListView>(Resource.Id.nav_expandableListView);

            // The adapter reuses the list's group and item templates and shares this fragment's
            // binding context.
            _drawerAdapter = new DrawerExpandableListAdapter(_expandableLayout.Context, BindingContext as IMvxAndroidBindingContext)
            {
                GroupTemplateId = _expandableLayout.GroupTemplateId,
                ItemTemplateId = _expandableLayout.ItemTemplateId
            };

            _expandableLayout.SetAdapter(_drawerAdapter);


            _mvxExpandableMenuLayout = view.FindViewById<LinearLayout>(Resource.Id.mvxExpandableMenuLayout);

            // Expand and collapse events keep each group's Expanded flag in step with the list,
            // and child clicks let the adapter check the tapped item.
            _expandableLayout.GroupExpand += Drawer_GroupExpand;
            _expandableLayout.GroupCollapse += Drawer_GroupCollapse;
            _expandableLayout.ChildClick += Drawer_ItemClick;
            // OnGroupClick returns false, so the list still performs its own expand or collapse.
            _expandableLayout.SetOnGroupClickListener(this);

            _imgEye = view.FindViewById<ImageView>(Resource.Id.img_eye);
            _imgEye.Click += ToggleAccountVisibility;

            // Only changes to FooterMenu are acted on; see ViewModelPropertyChanged.
            token = ViewModel.WeakSubscribe(ViewModelPropertyChanged);


            _imgYoutube = view.FindViewById<ImageView>(Resource.Id.imgYoutube);
            _imgYoutube.Click += Footer_Click;

            _imgTwitter = view.FindViewById<ImageView>(Resource.Id.imgTwitter);
            _imgTwitter.Click += Footer_Click;

            _imgInsta = view.FindViewById<ImageView>(Resource.Id.imgInstagram);
            _imgInsta.Click += Footer_Click;

            _imgFacebook = view.FindViewById<ImageView>(Resource.Id.imgFacebook);
            _imgFacebook.Click += Footer_Click;

            _imgSpotify = view.FindViewById<ImageView>(Resource.Id.imgSpotify);
            _imgSpotify.Click += Footer_Click;

            _imgTiktok = view.FindViewById<ImageView>(Resource.Id.imgTiktok);
            _imgTiktok.Click += Footer_Click;

            _txtVersion = view.FindViewById<TextView>(Resource.Id.txt_version);
            _txtVersion.LongClick += _txtVersion_LongClick;

            // Applies visibility for the FooterMenu that already exists, since the subscription
            // only reports later changes.
            RefreshFooterMenu();
            // Size changes of the drawer content are animated as well as additions and removals.
            // The animation runs for one second and also spreads to parent layouts.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBean)
            {
                view.FindViewById<FrameLayout>(Resource.Id.nav_container).LayoutTransition.EnableTransitionType(LayoutTransitionType.Changing);
                view.FindViewById<LinearLayout>(Resource.Id.mvxExpandableMenuLayout).LayoutTransition.EnableTransitionType(LayoutTransitionType.Changing);

                view.FindViewById<FrameLayout>(Resource.Id.nav_container).LayoutTransition.SetAnimateParentHierarchy(true);
                view.FindViewById<FrameLayout>(Resource.Id.nav_container).LayoutTransition.SetDuration(1000);

                view.FindViewById<LinearLayout>(Resource.Id.mvxExpandableMenuLayout).LayoutTransition.SetAnimateParentHierarchy(true);
                view.FindViewById<LinearLayout>(Resource.Id.mvxExpandableMenuLayout).LayoutTransition.SetDuration(1000);
            }

            var bindingSet = this.CreateBindingSet<MenuFragmentV2, MenuViewModel>();
            // Each interaction the view model supplies goes through the CloseDrawer setter, which
            // rewires the handler.
            bindingSet.Bind(this).For(x => x.CloseDrawer).To(viewModel => viewModel.CloseDrawer).OneWay();
            bindingSet.Bind(_expandableLayout).For(v => v.ItemsSource).To(vm => vm.Menu);
            bindingSet.Apply();

         

            // Marking a TextView selected is what lets marquee ellipsizing scroll its text.
            view.FindViewById<TextView>(Resource.Id.menu_support).Selected = true;

            return view;
        }

        private void _txtVersion_LongClick(object sender, View.LongClickEventArgs e)
        {
            
            // The package's version code, read from the installed package info.
            var versionCode = Context.PackageManager.GetPackageInfo(Context.PackageName, Android.Content.PM.PackageInfoFlags.MetaData).LongVersionCode;

            var currentVersion = Assembly.GetExecutingAssembly().GetName().Version;
            var version = string.Format("{0}.{1}.{2}.{3}", currentVersion.Major, currentVersion.Minor, currentVersion.Build, versionCode);

            new Alert("Version", version, true, false).Show(FragmentManager, "alert");
        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
        }

        /// <summary>
        /// Closes the drawer first. It then maps the tapped image's view id to the first FooterMenu
        /// entry whose Icon equals the matching name, ignoring case, and navigates to it. If no
        /// entry matches, nothing is navigated. Sender must be an ImageView, because its Id is read
        /// directly.
        /// </summary>
        private void Footer_Click(object sender, EventArgs e)
        {
            (Activity as IDrawerActivity)?.DrawerLayout.CloseDrawers();

            var img = sender as ImageView;
            if (img.Id == Resource.Id.imgFacebook)
            {
                var menu = ViewModel.FooterMenu.FirstOrDefault(x => "Menu_Facebook_Icon".Equals(x.Icon, StringComparison.OrdinalIgnoreCase));
                if (menu != null)
                    ViewModel.NavigateToMenu(menu);
            }
            else if (img.Id == Resource.Id.imgYoutube)
            {
                var menu = ViewModel.FooterMenu.FirstOrDefault(x => "Menu_YouTube_Icon".Equals(x.Icon, StringComparison.OrdinalIgnoreCase));
                if (menu != null)
                    ViewModel.NavigateToMenu(menu);
            }
            else if (img.Id == Resource.Id.imgInstagram)
            {
                var menu = ViewModel.FooterMenu.FirstOrDefault(x => "Menu_Instagram_Icon".Equals(x.Icon, StringComparison.OrdinalIgnoreCase));
                if (menu != null)
                    ViewModel.NavigateToMenu(menu);
            }
            else if (img.Id == Resource.Id.imgTwitter)
            {
                var menu = ViewModel.FooterMenu.FirstOrDefault(x => "Menu_Twitter_Icon".Equals(x.Icon, StringComparison.OrdinalIgnoreCase));
                if (menu != null)
                    ViewModel.NavigateToMenu(menu);
            }
            else if (img.Id == Resource.Id.imgSpotify)
            {
                var menu = ViewModel.FooterMenu.FirstOrDefault(x => "Menu_Spotify_Icon".Equals(x.Icon, StringComparison.OrdinalIgnoreCase));
                if (menu != null)
                    ViewModel.NavigateToMenu(menu);
            }
            else if (img.Id == Resource.Id.imgTiktok)
            {
                var menu = ViewModel.FooterMenu.FirstOrDefault(x => "Menu_Tiktok_Icon".Equals(x.Icon, StringComparison.OrdinalIgnoreCase));
                if (menu != null)
                    ViewModel.NavigateToMenu(menu);
            }
        }
        /// <summary>
        /// Lets the adapter mark the tapped child as checked, then closes the drawer.
        /// </summary>
        private void Drawer_ItemClick(object sender, ExpandableListView.ChildClickEventArgs e)
        {
            ExpandableListView expandableListView = (ExpandableListView)sender;
            int flatPos = expandableListView.GetFlatListPosition(
                    ExpandableListView.GetPackedPositionForChild(e.GroupPosition, e.ChildPosition));

            _drawerAdapter.CheckItem(expandableListView, e.GroupPosition, e.ChildPosition);

            (Activity as IDrawerActivity)?.DrawerLayout.CloseDrawers();
        }
        /// <summary>
        /// Copies the list's expanded state onto the group's MenuItemViewModel, then tells the
        /// adapter. A group of any other type turns into null through the as cast and the
        /// assignment throws, so every group in Menu must be a MenuItemViewModel.
        /// </summary>
        private void Drawer_GroupExpand(object sender, ExpandableListView.GroupExpandEventArgs e)
        {
            MvxExpandableListView listView = (MvxExpandableListView)sender;

            (listView.ExpandableListAdapter.GetRawGroup(e.GroupPosition) as MenuItemViewModel).Expanded = true;
            _drawerAdapter.OnGroupExpand(listView, e.GroupPosition);
        }
        /// <summary>
        /// Mirror of Drawer_GroupExpand: it clears Expanded and tells the adapter about the
        /// collapse.
        /// </summary>
        private void Drawer_GroupCollapse(object sender, ExpandableListView.GroupCollapseEventArgs e)
        {
            MvxExpandableListView listView = (MvxExpandableListView)sender;
            (listView.ExpandableListAdapter.GetRawGroup(e.GroupPosition) as MenuItemViewModel).Expanded = false;
            _drawerAdapter.OnGroupCollapse(listView, e.GroupPosition);
        }

        /// <summary>
        /// Returning false leaves the click unhandled, so the list expands or collapses the group
        /// and raises the events handled above.
        /// </summary>
        public bool OnGroupClick(ExpandableListView parent, View clickedView, int groupPosition, long id)
        {
            return false;
        }

        /// <summary>
        /// Only the home and settings ids run commands; any other item just closes the drawer.
        /// Returning true shows the item as selected.
        /// </summary>
        public bool OnNavigationItemSelected(IMenuItem menuItem)
        {
            switch (menuItem.ItemId)
            {
                case Resource.Id.main_container:
                    ViewModel.ShowHomeCommand.Execute();
                    break;
                case Resource.Id.nav_settings:
                    ViewModel.ShowSettingsCommand.Execute();
                    break;
            }

            (Activity as IDrawerActivity)?.DrawerLayout.CloseDrawers();

            return true;
        }

        /// <summary>
        /// Every property other than FooterMenu is ignored.
        /// </summary>
        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(MenuViewModel.FooterMenu))
            {
                RefreshFooterMenu();
            }
        }

        /// <summary>
        /// Shows each footer icon only when FooterMenu has an entry with the matching icon name,
        /// compared ignoring case. Otherwise the icon is set to Gone, so it takes no space. When
        /// the view model or its FooterMenu is null, the method returns and leaves the icons as
        /// they are. An empty FooterMenu hides all six.
        /// </summary>
        private void RefreshFooterMenu()
        {
            if (ViewModel?.FooterMenu == null)
            {
                return;
            }

            if (!ViewModel.FooterMenu.Any(x => "Menu_YouTube_Icon".Equals(x.Icon, StringComparison.OrdinalIgnoreCase)))
            {
                _imgYoutube.Visibility = ViewStates.Gone;
            }
            else
            {
                _imgYoutube.Visibility = ViewStates.Visible;
            }

            if (!ViewModel.FooterMenu.Any(x => "Menu_Instagram_Icon".Equals(x.Icon, StringComparison.OrdinalIgnoreCase)))
            {
                _imgInsta.Visibility = ViewStates.Gone;
            }
            else
            {
                _imgInsta.Visibility = ViewStates.Visible;
            }

            if (!ViewModel.FooterMenu.Any(x => "Menu_Facebook_Icon".Equals(x.Icon, StringComparison.OrdinalIgnoreCase)))
            {
                _imgFacebook.Visibility = ViewStates.Gone;
            }
            else
            {
                _imgFacebook.Visibility = ViewStates.Visible;
            }

            if (!ViewModel.FooterMenu.Any(x => "Menu_Twitter_Icon".Equals(x.Icon, StringComparison.OrdinalIgnoreCase)))
            {
                _imgTwitter.Visibility = ViewStates.Gone;
            }
            else
            {
                _imgTwitter.Visibility = ViewStates.Visible;
            }

            if (!ViewModel.FooterMenu.Any(x => "Menu_Spotify_Icon".Equals(x.Icon, StringComparison.OrdinalIgnoreCase)))
            {
                _imgSpotify.Visibility = ViewStates.Gone;
            }
            else
            {
                _imgSpotify.Visibility = ViewStates.Visible;
            }

            if (!ViewModel.FooterMenu.Any(x => "Menu_Tiktok_Icon".Equals(x.Icon, StringComparison.OrdinalIgnoreCase)))
            {
                _imgTiktok.Visibility = ViewStates.Gone;
            }
            else
            {
                _imgTiktok.Visibility = ViewStates.Visible;
            }
        }
        
        /// <summary>
        /// The icon is chosen from AppSession.IsAccountVisible after the view model call, so it
        /// shows whatever state that call leaves.
        /// </summary>
        private void ToggleAccountVisibility(object sender, EventArgs e)
        {
            ImageView img = (ImageView)sender;
            ViewModel.ToggleAcountVisibility();

            if (AppSession.IsAccountVisible)
                img.SetImageResource(Resource.Drawable.ic_user_account_show);
            else
                img.SetImageResource(Resource.Drawable.ic_user_account_hide);
        }

        /// <summary>
        /// Animates _layout's height from its current pixel height to the requested dp height over
        /// 500 ms. On every frame, _mvxExpandableMenuLayout's top margin is set to the same value,
        /// so the menu follows the header's bottom edge. When the animation ends, the background
        /// resource is applied and the navigation view is redrawn.
        /// </summary>
        private void SetDrawerHeaderHeight(int height, int background)
        {
            // The height argument is in dp; 100 dp on a density of 2.0 gives 200 px.
            var finalHeight = dpToPx(height);
            ValueAnimator animator = ValueAnimator.OfInt(_layout.Height, finalHeight);
            animator.SetDuration(500);
            animator.Update += (object sender, ValueAnimator.AnimatorUpdateEventArgs e) =>
            {
                var value = (int)animator.AnimatedValue;
                {
                    // The casts require the menu layout to sit in a FrameLayout and _layout to sit
                    // in a LinearLayout.
                    FrameLayout.LayoutParams menuParams = (FrameLayout.LayoutParams)_mvxExpandableMenuLayout.LayoutParameters;
                    menuParams.SetMargins(0, value, 0, 0);
                    _mvxExpandableMenuLayout.LayoutParameters = menuParams;
                }

                LinearLayout.LayoutParams layoutParams = (LinearLayout.LayoutParams)_layout.LayoutParameters;
                layoutParams.Height = value;
                _layout.LayoutParameters = layoutParams;
            };

            animator.Start();
            animator.AnimationEnd += (object s, EventArgs arg) =>
            {
                _layout.SetBackgroundResource(background);
                _navigationView.Invalidate();
            };
        }

        /// <summary>
        /// Converts dp to pixels using the display density. Math.Round sends midpoints to the even
        /// number, so 24 dp at density 2.625 gives 63 px, and 1.25 dp at density 2.0 gives 2 px.
        /// </summary>
        private int dpToPx(int dp)
        {
            DisplayMetrics metrics = new DisplayMetrics();
            Activity.WindowManager.DefaultDisplay.GetMetrics(metrics);
            float density = metrics.Density;
            return (int)Math.Round(dp * density);
        }
    }
}
