namespace EvlaTec.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using EvlaTec.Core.BLL;
    using EvlaTec.Views.Base;
    using EvlaTec.Core.Common.Extensions;
    using AppSped.Models.Logistics;
    using EvlaTec.Views.Popups;
    using EvlaTec.Core.Services.Scale;
    using EvlaTec.Core.BLL.Scale;
    using EvlaTec.Core.Common;
    using EvlaTec.Core.Services.IO;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPageView : PageViewBase
    {
    }
}
