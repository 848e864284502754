// Stand-in for Xamarin.CommunityToolkit: the localisation helpers, AsyncCommand, the Translate
// markup extension, Popup with ShowPopup, and the toolkit's XAML namespace. There is no screen
// here: a shown pop-up is kept as Popup.Aperto for the phone stand-in to print.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Extensions")]

namespace Xamarin.CommunityToolkit.Helpers
{
    public class LocalizationResourceManager : INotifyPropertyChanged
    {
        ResourceManager resourceManager;
        CultureInfo currentCulture = CultureInfo.CurrentUICulture;

        public static LocalizationResourceManager Current { get; } = new LocalizationResourceManager();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Starts from the device's language.</summary>
        public void Init(ResourceManager resource)
        {
            resourceManager = resource;
            currentCulture = CultureInfo.CurrentUICulture;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }

        public object this[string text] => resourceManager.GetString(text, CurrentCulture);

        /// <summary>
        /// Also becomes the thread's and the default culture, since the app reads
        /// CultureInfo.CurrentCulture after a change. Every binding to this object is refreshed.
        /// </summary>
        public CultureInfo CurrentCulture
        {
            get => currentCulture;
            set
            {
                currentCulture = value;
                CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = value;
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
            }
        }
    }

    /// <summary>A text computed again at each culture change.</summary>
    public class LocalizedString : INotifyPropertyChanged
    {
        readonly Func<string> generator;

        public LocalizedString(Func<string> generator)
        {
            this.generator = generator;
            LocalizationResourceManager.Current.PropertyChanged += (s, e) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Localized)));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Localized => generator();
    }
}

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public class AsyncCommand : ICommand
    {
        readonly Func<Task> execute;

        public AsyncCommand(Func<Task> execute) => this.execute = execute;

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public Task ExecuteAsync() => execute();

        public async void Execute(object parameter) => await execute();
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    using Xamarin.CommunityToolkit.Helpers;
    using Xamarin.CommunityToolkit.UI.Views;

    /// <summary>A text from the app's resources that follows culture changes.</summary>
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension<BindingBase>
    {
        public string Text { get; set; }

        public BindingBase ProvideValue(IServiceProvider serviceProvider)
            => new Binding { Mode = BindingMode.OneWay, Path = $"[{Text}]", Source = LocalizationResourceManager.Current };

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    public static class NavigationExtensions
    {
        public static void ShowPopup(this INavigation navigation, Popup popup)
        {
            popup.Parent = Application.Current?.MainPage;
            Popup.Aperto = popup;
        }
    }
}

namespace Xamarin.CommunityToolkit.UI.Views
{
    [ContentProperty(nameof(Content))]
    public class Popup : VisualElement
    {
        View content;

        /// <summary>The pop-up on screen, until it is dismissed.</summary>
        public static Popup Aperto { get; set; }

        public Size Size { get; set; }

        public View Content
        {
            get => content;
            set
            {
                content = value;
                content.Parent = this;
                SetInheritedBindingContext(content, BindingContext);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (content != null)
                SetInheritedBindingContext(content, BindingContext);
        }

        public void Dismiss(object result)
        {
            if (Aperto == this)
                Aperto = null;
        }
    }
}
