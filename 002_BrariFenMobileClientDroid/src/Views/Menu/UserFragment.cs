/*
 * Runs the user panel of the navigation drawer. It wires an account-detail list, a menu list and
 * header controls to a UserViewModel, and keeps the view and the view model in step. Data comes
 * from the view model through bindings (menu items and the close-drawer interaction) and through a
 * weak property-changed subscription. User actions go back through event handlers that set
 * view-model flags or run its commands. The arrow image's Tag stores whether the account detail is
 * open, and the drawer is closed through the hosting activity when it implements IDrawerActivity.
 */
using Android.Content.Res;
using Android.OS;
using static Android.Views.View;
using System;
using static Android.Widget.ExpandableListView;
using Google.Android.Material.Navigation;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.DrawerLayout.Widget;
using BrariFen.Mobile.Client.Core.Service;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Android.Animation;
using MvvmCross.Binding.BindingContext;
using BrariFen.Mobile.Client.Core.ViewModels.Menu;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.WeakSubscription;
using BrariFen.Mobile.Client.Core.ViewModels.Main;
using System.Linq;
using MvvmCross.Binding;
using System.ComponentModel;
using MvvmCross.ViewModels;
using BrariFen.Mobile.Client.Core;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Base;
using MvvmCross.Commands;
using Android.Views.Animations;
using Android.Util;
using BrariFen.Mobile.Client.Droid.Views.Helpers;
using Orientation = Android.Content.Res.Orientation;

namespace BrariFen.Mobile.Client.Droid.Views.Menu {
    /// <summary>
    /// Shown inside the main container's user_frame without a back-stack entry, so pressing Back
    /// does not bring this fragment back.
    /// </summary>
    [MvxFragmentPresentation(typeof(MainContainerViewModel), Resource.Id.user_frame, AddToBackStack = false)]
    public class UserFragment : BaseFragment<UserViewModel>, NavigationView.IOnNavigationItemSelectedListener, IOnTouchListener, ExpandableListView.IOnGroupClickListener {

        /// <summary>
        /// Its Tag holds state: true means the account detail is open and null means it is closed,
        /// as set by SyncAccountDetailState and ImgDrawerArrow_Click.
        /// </summary>
        protected ImageView ImgDrawerArrow { get; private set; }

        LinearLayout _layout;
        MvxExpandableListView _accountExpandable, _expandableLayout;
        DrawerExpandableListAdapter _drawerAdapter;
        LinearLayout _mvxExpandableMenuLayout;
        NavigationView _navigationView;
        ImageView _imgEye;
        AppCompatImageView _drawerBackgroundImage;
        FrameLayout _drawerHeaderFrame;

        protected override int FragmentLayoutId => Resource.Layout.fragment_user;

        /// <summary>
        /// Keeping the token in a field keeps the weak subscription alive; once the token is
        /// collected, property changes stop arriving.
        /// </summary>
        MvxNotifyPropertyChangedEventSubscription token;

        IMvxInteraction _closeDrawer;
        /// <summary>
        /// Assigned by the one-way binding in OnCreateView. The setter unhooks the previous
        /// interaction first, so a rebind does not make the drawer close twice per request. The
        /// value must not be null, because the setter subscribes to it without a check.
        /// </summary>
        public IMvxInteraction CloseDrawer {
            get => _closeDrawer;
            set {
                if (_closeDrawer != null) {
                    _closeDrawer.Requested -= OnCloseDrawerRequested;
                }
                _closeDrawer = value;
                _closeDrawer.Requested += OnCloseDrawerRequested;
            }
        }

        /// <summary>
        /// If the hosting activity does not implement IDrawerActivity, the request is ignored.
        /// </summary>
        void OnCloseDrawerRequested(object sender, EventArgs e) {
            if (Activity is IDrawerActivity drawerActivity) {
                drawerActivity.CloseDrawers();
            }
        }


        /// <summary>
        /// The base class inflates FragmentLayoutId. The root is then cast to NavigationView, so
        /// the layout's root element has to be one.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            // Touches on the root reach OnTouch, which hides the panel when a finger is lifted
            // outside the navigation view.
            view.SetOnTouchListener(this);

            _navigationView = (NavigationView)view;
            _navigationView.SetNavigationItemSelectedListener(this);

            _drawerHeaderFrame = view.FindViewById<FrameLayout>(Resource.Id.drawer_header_frame);

            // The JellyBean block below configures this same transition object through the view
            // lookup.
            _drawerHeaderFrame.LayoutTransition = new LayoutTransition();

            // Account detail expandablelist
            _accountExpandable = view.FindViewById<MvxExpandableListView>(Resource.Id.accountExpandableList);
            _accountExpandable.GroupExpand += Account_GroupExpand;
            _accountExpandable.GroupCollapse += Account_GroupCollapse;

            // Drawer expandablelist
            _expandableLayout = view.FindViewById<MvxExpandableListView>(Resource.Id.mvxExpandableMenu);
            // The adapter receives the binding context so that each row template binds to its
            // item's view model. The template ids are copied from the list view, so rows use the
            // templates declared in the layout.
            _drawerAdapter = new DrawerExpandableListAdapter(_expandableLayout.Context, BindingContext as IMvxAndroidBindingContext) {
                GroupTemplateId = _expandableLayout.GroupTemplateId,
                ItemTemplateId = _expandableLayout.ItemTemplateId
            };
            _expandableLayout.SetAdapter(_drawerAdapter);

            _mvxExpandableMenuLayout = view.FindViewById<LinearLayout>(Resource.Id.mvxExpandableMenu_layout);
            _expandableLayout.GroupExpand += Drawer_GroupExpand;
            _expandableLayout.GroupCollapse += Drawer_GroupCollapse;
            _expandableLayout.ChildClick += Drawer_ItemClick;
            // OnGroupClick returns false, so the list keeps its default expand and collapse
            // behaviour.
            _expandableLayout.SetOnGroupClickListener(this);

            ImgDrawerArrow = view.FindViewById<ImageView>(Resource.Id.imgDrawerArrow);
            ImgDrawerArrow.Click += ImgDrawerArrow_Click;
            _imgEye = view.FindViewById<ImageView>(Resource.Id.imgEye);
            _imgEye.Click += ToggleAccountVisibility;
            token = ViewModel.WeakSubscribe(ViewModelPropertyChanged);

            // Turning on Changing transitions animates size changes of the children, not only
            // additions and removals. Each change runs for 1000 ms and also animates the parent
            // hierarchy.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBean) {
                view.FindViewById<ViewGroup>(Resource.Id.drawer_header_frame).LayoutTransition.EnableTransitionType(LayoutTransitionType.Changing);
                view.FindViewById<ViewGroup>(Resource.Id.mvxExpandableMenu_layout).LayoutTransition.EnableTransitionType(LayoutTransitionType.Changing);
                view.FindViewById<ViewGroup>(Resource.Id.drawer_header_frame).LayoutTransition.SetAnimateParentHierarchy(true);
                view.FindViewById<ViewGroup>(Resource.Id.drawer_header_frame).LayoutTransition.SetDuration(1000);
                view.FindViewById<ViewGroup>(Resource.Id.mvxExpandableMenu_layout).LayoutTransition.SetAnimateParentHierarchy(true);
                view.FindViewById<ViewGroup>(Resource.Id.mvxExpandableMenu_layout).LayoutTransition.SetDuration(1000);
            }


            MvxFluentBindingDescriptionSet<UserFragment, UserViewModel> set = this.CreateBindingSet<UserFragment, UserViewModel>();
            set.Bind(this).For(x => x.CloseDrawer).To(vm => vm.CloseDrawer).OneWay();
            set.Bind(_expandableLayout).For(v => v.ItemsSource).To(vm => vm.Menu);
            set.Apply();

            // Portrait opens the account detail and landscape closes it. Any other orientation
            // value leaves AccountDetailOpened as it was.
            Orientation orientation = Resources.Configuration.Orientation;
            switch (orientation) {
                case Orientation.Portrait:
                    ViewModel.AccountDetailOpened = true;
                    break;
                case Orientation.Landscape:
                    ViewModel.AccountDetailOpened = false;
                    break;
            }

            _drawerBackgroundImage = view.FindViewById<AppCompatImageView>(Resource.Id.drawerBackgroundImg);
            view.LayoutChange += ViewOnLayoutChange;

            return view;
        }

        /// <summary>
        /// Sets the background image's height to match its LinearLayout parent. The inequality
        /// check avoids calling RequestLayout on every pass, since each call causes another layout
        /// change. Example: the parent is 480 px and the image is 0, so the image is set to 480 and
        /// a layout is requested; on the next pass the heights match and nothing happens.
        /// </summary>
        void ViewOnLayoutChange(object sender, View.LayoutChangeEventArgs e) {
            int headerHeight = ((LinearLayout)_drawerBackgroundImage.Parent).Height;
            if (_drawerBackgroundImage.LayoutParameters.Height != headerHeight) {
                _drawerBackgroundImage.LayoutParameters.Height = headerHeight;
                _drawerBackgroundImage.RequestLayout();
            }
        }

        /// <summary>
        /// Runs after OnCreateView has set AccountDetailOpened from the orientation, so the arrow
        /// shows that value.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState) {
            base.OnViewCreated(view, savedInstanceState);

            SyncAccountDetailState();
        }

        /// <summary>
        /// An open detail shows the collapse icon and a closed detail shows the expand icon, and
        /// the Tag is kept consistent with the icon.
        /// </summary>
        void SyncAccountDetailState() {
            if (ViewModel.AccountDetailOpened) {
                ImgDrawerArrow.Tag = true;
                ImgDrawerArrow.SetImageResource(Resource.Drawable.collapseTo_72x);
            }
            else {
                ImgDrawerArrow.Tag = null;
                ImgDrawerArrow.SetImageResource(Resource.Drawable.expandTo_72x);
            }
        }

        /// <summary>
        /// Turns the group and child indices into a packed position and then into a flat list
        /// position. The adapter handles the checked state, and then the drawer closes.
        /// </summary>
        void Drawer_ItemClick(object sender, ChildClickEventArgs e) {
            ExpandableListView expandableListView = (ExpandableListView)sender;
            long position = GetPackedPositionForChild(e.GroupPosition, e.ChildPosition);
            int itemPosition = expandableListView.GetFlatListPosition(position);
            _drawerAdapter.CheckItem(expandableListView, e.GroupPosition, e.ChildPosition);

            if (Activity is IDrawerActivity drawerActivity) {
                drawerActivity.CloseDrawers();
            }
        }

        /// <summary>
        /// The expanded state is written to the MenuItemViewModel so the view model records it, and
        /// the adapter is told about it. Every raw group must be a MenuItemViewModel, or the cast
        /// throws.
        /// </summary>
        void Drawer_GroupExpand(object sender, ExpandableListView.GroupExpandEventArgs e) {
            MvxExpandableListView mvxExpandable = (MvxExpandableListView)sender;
            ((MenuItemViewModel)mvxExpandable.ExpandableListAdapter.GetRawGroup(e.GroupPosition)).Expanded = true;
            _drawerAdapter.OnGroupExpand(mvxExpandable, e.GroupPosition);
        }
        void Drawer_GroupCollapse(object sender, ExpandableListView.GroupCollapseEventArgs e) {
            MvxExpandableListView mvxExpandable = (MvxExpandableListView)sender;
            ((MenuItemViewModel)mvxExpandable.ExpandableListAdapter.GetRawGroup(e.GroupPosition)).Expanded = false;
            _drawerAdapter.OnGroupCollapse(mvxExpandable, e.GroupPosition);
        }

        /// <summary>
        /// Same bookkeeping for the account list, whose groups must be AccountViewModel instances.
        /// </summary>
        void Account_GroupExpand(object sender, ExpandableListView.GroupExpandEventArgs e) {
            ((AccountViewModel)((MvxExpandableListView)sender).ExpandableListAdapter.GetRawGroup(e.GroupPosition)).Expanded = true;
        }
        void Account_GroupCollapse(object sender, ExpandableListView.GroupCollapseEventArgs e) {
            ((AccountViewModel)((MvxExpandableListView)sender).ExpandableListAdapter.GetRawGroup(e.GroupPosition)).Expanded = false;
        }

        /// <summary>
        /// Marks a group row as checked by its flat position, which depends on which groups are
        /// expanded. Example: if group 0 is expanded with three children and group 1 is collapsed,
        /// group 2 is at flat position 5 (group 0, three children, group 1, then group 2).
        /// </summary>
        void Drawer_GroupClick(object sender, ExpandableListView.GroupClickEventArgs e) {
            ExpandableListView expandableListView = (ExpandableListView)sender;
            long position = ExpandableListView.GetPackedPositionForGroup(e.GroupPosition);
            int itemPosition = expandableListView.GetFlatListPosition(position);
            expandableListView.SetItemChecked(itemPosition, true);
        }

        /// <summary>
        /// Returning false lets the list expand or collapse the group itself, which raises the
        /// GroupExpand and GroupCollapse handlers above.
        /// </summary>
        public bool OnGroupClick(ExpandableListView parent, View clickedView, int groupPosition, long id) {
            return false;
        }

        /// <summary>
        /// Only the standings and settings items run commands, but any item closes the drawer.
        /// Returning true shows the item as selected.
        /// </summary>
        public bool OnNavigationItemSelected(IMenuItem menuItem) {
            switch (menuItem.ItemId) {
                case Resource.Id.mainMenu_standings:
                    ViewModel.ShowHomeCommand.Execute();
                    break;
                case Resource.Id.mainMenu_settings:
                    ViewModel.ShowSettingsCommand.Execute();
                    break;
            }
            if (Activity is IDrawerActivity drawerActivity) {
                drawerActivity.CloseDrawers();
            }
            return true;
        }

        /// <summary>
        /// Handles changes according to the property name that changed. Gone, rather than
        /// Invisible, means a hidden panel takes no layout space.
        /// </summary>
        void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs args) {
            if (args.PropertyName == nameof(ViewModel.IsPlayerInfoVisible)) {
            }
            else if (args.PropertyName == nameof(ViewModel.IsBonusVisible)) {
                SyncBonusVisibility();
            }
            else if (args.PropertyName == nameof(UserViewModel.IsFragmentVisible)) {
                if (ViewModel.IsFragmentVisible)
                    _navigationView.Visibility = ViewStates.Visible;
                else
                    _navigationView.Visibility = ViewStates.Gone;
            }
            else if (args.PropertyName == nameof(ViewModel.AccountDetailOpened)) {
                SyncAccountDetailState();
            }
        }

        /// <summary>
        /// Checks whether any account group is expanded. Nothing happens before the account list
        /// has been created in OnCreateView.
        /// </summary>
        void SyncBonusVisibility() {
            if (_accountExpandable != null) {
                bool anyExpanded = false;
                for (int i = 0; i < _accountExpandable.Adapter.Count; i++) {
                    anyExpanded |= _accountExpandable.IsGroupExpanded(i);
                }
            }
        }

        /// <summary>
        /// Toggles the account detail, with the Tag as the current state. Closing also sets the
        /// background image height to 0 and asks the parent for a new layout. Both branches
        /// invalidate the root so it redraws with the new icon.
        /// </summary>
        void ImgDrawerArrow_Click(object sender, EventArgs e) {
            if (ImgDrawerArrow.Tag != null) {
                ViewModel.AccountDetailOpened = false;
                ImgDrawerArrow.SetImageResource(Resource.Drawable.expandTo_72x);
                _drawerBackgroundImage.LayoutParameters.Height = 0;
                _drawerBackgroundImage.Parent.RequestLayout();
                View.Invalidate();
                ImgDrawerArrow.Tag = null;
            }
            else {
                ViewModel.AccountDetailOpened = true;
                ImgDrawerArrow.SetImageResource(Resource.Drawable.collapseTo_72x);
                View.Invalidate();
                ImgDrawerArrow.Tag = true;
            }
        }

        /// <summary>
        /// The icon is chosen after the toggle by reading AppSession.IsAccountVisible, so it shows
        /// the state that results from the toggle.
        /// </summary>
        void ToggleAccountVisibility(object sender, EventArgs e) {
            ImageView imgEye = (ImageView)sender;
            ViewModel.ToggleAcountVisibility();

            if (AppSession.IsAccountVisible) {
                imgEye.SetImageResource(Resource.Drawable.ic_eye_32x);
            }
            else {
                imgEye.SetImageResource(Resource.Drawable.ic_eye_closed_32x);
            }
        }

        /// <summary>
        /// Animates from the header's current height to the given height in dp over 500 ms. On each
        /// frame, the menu's top margin and the header's height get the same value, so the menu
        /// stays directly under the header. The background resource is applied and the navigation
        /// view redrawn when the animation ends.
        /// </summary>
        void SetDrawerHeaderHeight(int height, int background) {
            int targetHeight = dpToPx(height);
            ValueAnimator animator = ValueAnimator.OfInt(_layout.Height, targetHeight);
            animator.SetDuration(500);
            animator.Update += (object sender, ValueAnimator.AnimatorUpdateEventArgs e) => {
                int value = (int)animator.AnimatedValue;


                FrameLayout.LayoutParams layoutParams = (FrameLayout.LayoutParams)_mvxExpandableMenuLayout.LayoutParameters;
                layoutParams.SetMargins(0, value, 0, 0);
                _mvxExpandableMenuLayout.LayoutParameters = layoutParams;

                LinearLayout.LayoutParams headerParams = (LinearLayout.LayoutParams)_layout.LayoutParameters;
                headerParams.Height = value;
                _layout.LayoutParameters = headerParams;
            };
            animator.Start();
            animator.AnimationEnd += (object s, EventArgs arg) => {
                _layout.SetBackgroundResource(background);
                _navigationView.Invalidate();
            };
        }

        /// <summary>
        /// Multiplies dp by the display density and rounds the result. Example: 56 dp at a density
        /// of 2.625 gives 147 px.
        /// </summary>
        int dpToPx(int dp) {
            var display = Activity.WindowManager.DefaultDisplay;
            DisplayMetrics displayMetrics = new DisplayMetrics();
            display.GetMetrics(displayMetrics);
            var density = displayMetrics.Density;
            return (int)Math.Round(dp * density);
        }

        /// <summary>
        /// Acts only when a finger is lifted while the panel is visible. A release point outside
        /// the navigation view's hit rectangle hides the panel and consumes the event. Any other
        /// event returns false, so normal touch handling continues.
        /// </summary>
        public bool OnTouch(View v, MotionEvent evnt) {
            if (evnt.ActionMasked == MotionEventActions.Up && ViewModel.IsFragmentVisible) {
                Android.Graphics.Rect hitRect = new Android.Graphics.Rect(0, 0, 0, 0);
                _navigationView.GetHitRect(hitRect);
                var x = (int)evnt.GetX();
                var y = (int)evnt.GetY();
                if (!hitRect.Contains(x, y)) {
                    Log.Debug("ontouch", "pressed outside the listFragment");
                    ViewModel.IsFragmentVisible = false;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// A new Guid is created for each fragment instance, so two instances can be told apart.
        /// </summary>
        public Guid ID = Guid.NewGuid();
    }

}
