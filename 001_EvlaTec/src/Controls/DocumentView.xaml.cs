/*
 * Defines a ViewCell whose content is declared in XAML, compiled at build time and loaded on
 * construction.
 */
using EvlaTec.Core.Common.Utils;
using EvlaTec.Core.Enums;
using EvlaTec.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentView : ViewCell
    {
        public DocumentView()
        {
            // Builds the XAML-declared content; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
