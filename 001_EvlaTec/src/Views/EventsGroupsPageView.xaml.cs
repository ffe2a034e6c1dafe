/*
 * Code-behind for a page deriving from PageViewBase; its constructor only loads the compiled XAML
 * layout.
 */
using EvlaTec.Controls;
using EvlaTec.Interfaces;
using EvlaTec.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Autofac;
using EvlaTec.ViewModels;
using System.Runtime.CompilerServices;
using System.Net.NetworkInformation;

namespace EvlaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventsGroupsPageView : EvlaTec.Views.Base.PageViewBase
    {
        public EventsGroupsPageView()
        {
            // Must run before any element named in the XAML is accessed.
            InitializeComponent();
        }
    }
}
