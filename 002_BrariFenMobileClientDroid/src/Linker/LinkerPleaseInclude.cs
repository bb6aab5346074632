/*
 * Holds methods that touch members of Android widgets and MvvmCross types in order to create
 * static references to them. With [Preserve(AllMembers = true)] the linker keeps this class.
 * Through the method bodies it also keeps the referenced events, properties and constructors,
 * which binding and MvvmCross setup otherwise reach by reflection. The reference itself is what
 * matters, which is why parameters are overwritten and nulls are passed to constructors.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Commands;
using MvvmCross.Core;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace BrariFen.Mobile.Client.Droid.Linker
{
    [Preserve(AllMembers = true)]
    public class LinkerPleaseInclude
    {

        /// <summary>
        /// Subscribing to Click and both reading and writing Text keeps those Button members.
        /// </summary>
        public void Include(Button button)
        {
            button.Click += (s, e) =>
            {
                button.Text = button.Text + "";
            };
        }

        /// <summary>
        /// Keeps View.Click and both accessors of ContentDescription in the same way.
        /// </summary>
        public void Include(View view)
        {
            view.Click += (s, e) =>
            {
                view.ContentDescription = view.ContentDescription + "";
            };
        }

        /// <summary>
        /// Keeps SetWebChromeClient, the WebChromeClient constructor and the WebChromeClient
        /// getter.
        /// </summary>
        public void Include(WebView view)
        {
            view.SetWebChromeClient(new WebChromeClient());
            var chromeClient = view.WebChromeClient;
        }

        /// <summary>
        /// Keeps AfterTextChanged along with the getters and setters of Text and Hint.
        /// </summary>
        public void Include(TextView text)
        {
            text.AfterTextChanged += (sender, args) =>
            {
                text.Text = text.Text + "";
            };
            text.Hint = text.Hint + "";
        }

        /// <summary>
        /// Keeps CheckedChange and both accessors of Checked.
        /// </summary>
        public void Include(CompoundButton cb)
        {
            cb.CheckedChange += (sender, args) =>
            {
                cb.Checked = !cb.Checked;
            };
        }

        /// <summary>
        /// Keeps ProgressChanged and both accessors of Progress.
        /// </summary>
        public void Include(SeekBar sb)
        {
            sb.ProgressChanged += (sender, args) =>
            {
                sb.Progress = sb.Progress + 1;
            };
        }

        /// <summary>
        /// Keeps CheckedChange, Check and the CheckedId of the event arguments.
        /// </summary>
        public void Include(RadioGroup radioGroup)
        {
            radioGroup.CheckedChange += (sender, args) =>
            {
                radioGroup.Check(args.CheckedId);
            };
        }

        public void Include(RatingBar ratingBar)
        {
            ratingBar.RatingBarChange += (sender, args) =>
            {
                ratingBar.Rating = 0 + ratingBar.Rating;
            };
        }

        /// <summary>
        /// Keeps both accessors of Activity.Title.
        /// </summary>
        public void Include(Activity act)
        {
            act.Title = act.Title + "";
        }

        /// <summary>
        /// Keeps CanExecuteChanged, CanExecute and Execute, which command bindings call through the
        /// ICommand interface.
        /// </summary>
        public void Include(ICommand command)
        {
            command.CanExecuteChanged += (s, e) =>
            {
                if (command.CanExecute(null))
                    command.Execute(null);
            };
        }

        /// <summary>
        /// Reading every property of the event arguments keeps their getters; the string that is
        /// built is thrown away.
        /// </summary>
        public void Include(INotifyCollectionChanged changed)
        {
            changed.CollectionChanged += (s, e) =>
            {
                var test = "" + e.Action + e.NewItems + e.NewStartingIndex + e.OldItems + e.OldStartingIndex;
            };
        }

        /// <summary>
        /// Keeps PropertyChanged and the PropertyName getter.
        /// </summary>
        public void Include(INotifyPropertyChanged changed)
        {
            changed.PropertyChanged += (sender, e) =>
            {
                var test = "" + e.PropertyName;
            };
        }


        /// <summary>
        /// Assigning to the parameter only references the parameterless constructor; the caller's
        /// variable is not changed.
        /// </summary>
        public void Include(MvxPropertyInjector injector)
        {
            injector = new MvxPropertyInjector();
        }

        /// <summary>
        /// Keeps Dispose and the parameterless constructor of the binding context.
        /// </summary>
        public void Include(MvxTaskBasedBindingContext context)
        {
            context.Dispose();
            var context2 = new MvxTaskBasedBindingContext();
            context2.Dispose();
        }

        public void Include(MvxViewModelViewTypeFinder viewModelViewTypeFinder)
        {
            // The null arguments only serve to name the two-argument constructor.
            viewModelViewTypeFinder = new MvxViewModelViewTypeFinder(null, null);
        }


        /// <summary>
        /// References the navigation service constructor and MvxAppStart closed over
        /// MvxNullViewModel; appStart is not read afterwards.
        /// </summary>
        public void Include(MvxNavigationService service, IMvxViewModelLoader loader)
        {
            service = new MvxNavigationService(null, loader);
            var appStart = new MvxAppStart<MvxNullViewModel>(null, null);

        }

        /// <summary>
        /// Keeps Console.Write, Console.WriteLine and both accessors of ForegroundColor.
        /// </summary>
        public void Include(ConsoleColor color)
        {
            Console.Write("");
            Console.WriteLine("");
            var z = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Red;
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.ForegroundColor = ConsoleColor.Magenta;
            Console.ForegroundColor = ConsoleColor.White;
            Console.ForegroundColor = ConsoleColor.Gray;
            Console.ForegroundColor = ConsoleColor.DarkGray;
        }

        public void Include(MvxSettings settings)
        {
            settings = new MvxSettings();
        }


        public void Include(MvxStringToTypeParser parser)
        {
            parser = new MvxStringToTypeParser();
        }

        public void Include(MvxViewModelLoader loader)
        {
            loader = new MvxViewModelLoader(null);
        }

        public void Include(MvxViewModelViewLookupBuilder builder)
        {
            builder = new MvxViewModelViewLookupBuilder();
        }

        public void Include(MvxCommandCollectionBuilder builder)
        {
            builder = new MvxCommandCollectionBuilder();
        }

        public void Include(MvxStringDictionaryNavigationSerializer serializer)
        {
            serializer = new MvxStringDictionaryNavigationSerializer();
        }

        public void Include(MvxChildViewModelCache cache)
        {
            cache = new MvxChildViewModelCache();
        }

        public void Include(MvxDefaultTemplateSelector injector)
        {
            injector = new MvxDefaultTemplateSelector();
        }

        /// <summary>
        /// Keeps the two-argument constructor, which Android uses when it inflates a view from
        /// layout XML.
        /// </summary>
        public void Include(MvxRecyclerView injector)
        {
            injector = new MvxRecyclerView(null, null);
        }
    }
}
