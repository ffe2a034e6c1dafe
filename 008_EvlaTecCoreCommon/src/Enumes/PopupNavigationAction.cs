/*
 * Popup actions numbered 0 to 10. Each alias takes the value of the name it is set to; for
 * example, Menu and NavigationMenu are both 5. A switch over this enum can therefore list only one
 * name per value, and that case also catches every alias of the name.
 */
namespace EvlaTec.Core.Common.Enumes
{
    public enum PopupNavigationAction
    {
        None,
        MessageBox,
        CloseMessageBox,
        HtmlMessageBox,
        WebMessageBox = HtmlMessageBox,
        MessageWithURL = HtmlMessageBox,
        CloseHtmlMessageBox,
        MenuPopup,
        Menu = MenuPopup,
        NavigationMenu = MenuPopup,
        CloseMenu,
        LicensePlateEditor,
        LicensePlatesEditor = LicensePlateEditor,
        PushPopupAsync = LicensePlateEditor,
        CloseLicensePlateEditor = LicensePlateEditor,
        PhotoViewer,
        PhotoView = PhotoViewer,
        ImagePopup = PhotoViewer,
        SignatureEditor,
        Signature = SignatureEditor,
        WebAPIConfigurator,
        WebApiConfigurator = WebAPIConfigurator,
        MobileSetting = WebAPIConfigurator,
        ModalPush = WebAPIConfigurator
    }
}
