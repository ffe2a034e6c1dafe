/*
 * Code-behind for a popup page based on PopupPageViewBase, whose XAML is compiled at build time.
 */
namespace EvlaTec.Views.Popups
{
    using EvlaTec.Views.Base;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LicensePlateEditorView : PopupPageViewBase
    {
        #region Constructor.
        /// <summary>
        /// Builds the page's element tree from its compiled XAML markup.
        /// </summary>
        public LicensePlateEditorView()
            => this.InitializeComponent();
        #endregion Constructor.
    }
}
