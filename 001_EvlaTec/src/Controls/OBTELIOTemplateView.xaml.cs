using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EvlaTec.Core.Common;
using EvlaTec.Interfaces.Helpers;

namespace EvlaTec.Controls
{
    public class OBTELIOTemplateView : StackLayout, IDisposable
    {
        /* ****************************************************************************************
       * CLASS PROPERTIES */
        private Dictionary<string, View> TemplateViewCache = new Dictionary<string, View>();
        public static readonly BindableProperty TemplateNameProperty = BindableProperty.Create("TemplateName", typeof(string), typeof(OBTELIOTemplateView), default(string), BindingMode.TwoWay, null, __TemplateNameChanged);
        public static readonly BindableProperty TemplateXamlProperty = BindableProperty.Create("TemplateXaml", typeof(string), typeof(OBTELIOTemplateView), default(string), BindingMode.TwoWay, null, __TemplateXamlChanged);
        public static readonly BindableProperty TemplateViewProperty = BindableProperty.Create("TemplateView", typeof(View), typeof(OBTELIOTemplateView), default(View), BindingMode.TwoWay, null, __TemplateViewChanged);
        private ITemplateManager m_TemplateManager = null;

        public OBTELIOTemplateView()
        {
            // This requires an ITemplateManager registered with DependencyService, because the
            // next line dereferences it.
            m_TemplateManager = DependencyService.Get<ITemplateManager>();
            m_TemplateManager.NamedTemplatesOnChange += __TemplateManager_NamedTemplatesOnChange;
        }

        /* ****************************************************************************************
       * PUBLIC PROPERTIES */
        public string TemplateName
        {
            get { return (string)GetValue(TemplateNameProperty); }
            set { SetValue(TemplateNameProperty, value); }
        }

        public string TemplateXaml
        {
            get { return (string)GetValue(TemplateXamlProperty); }
            set { SetValue(TemplateXamlProperty, value); }
        }

        public View TemplateView
        {
            get { return (View)GetValue(TemplateViewProperty); }
            set { SetValue(TemplateViewProperty, value); }
        }

        /* ****************************************************************************************
       * PUBLIC METHODS */
        public void Dispose()
        {
            // Unsubscribing matters because the manager's event holds a reference to this control.
            // Without it, the control keeps receiving change notifications and stays reachable
            // through the manager.
            if (m_TemplateManager != null)
                m_TemplateManager.NamedTemplatesOnChange -= __TemplateManager_NamedTemplatesOnChange;
        }

        /* ****************************************************************************************
       * EVENT HANDLERS */
        private void __TemplateManager_NamedTemplatesOnChange(object sender, EventArgs e)
        {
            // The change event may be raised off the UI thread, and rendering modifies Children,
            // so the render is posted to the main thread.
            this.Dispatcher.BeginInvokeOnMainThread(() =>
            {
                __RenderTemplate();
            });
        }

        /* ****************************************************************************************
       * BINDABLE PROPERTY EVENT HANDLERS */
        private static void __TemplateNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is OBTELIOTemplateView TemplateView))
                return;

            string sTemplateName = newValue as string;
            TemplateView.TemplateName = sTemplateName;
            TemplateView.__RenderTemplate();
        }

        private static void __TemplateXamlChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is OBTELIOTemplateView TemplateView))
                return;

            string sTemplateXaml = newValue as string;
            TemplateView.TemplateXaml = sTemplateXaml;
            TemplateView.__RenderTemplate();
        }

        private static void __TemplateViewChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is OBTELIOTemplateView TemplateView))
                return;

            View vTemplateView = newValue as View;
            TemplateView.TemplateView = vTemplateView;
            TemplateView.__RenderTemplate();

        }

        /* ****************************************************************************************
       * PRIVATE METHODS */
        /// <summary>
        /// Renders the display according to what is set on TemplateView, TemplateName, etc...
        /// </summary>
        private void __RenderTemplate()
        {
            try
            {
                View vDisplayView = __GetActiveTemplateView();
                // When no source yields a view, the current children are left in place rather than
                // cleared.
                if (vDisplayView != null)
                {
                    // The layout is cleared before adding, so it holds exactly one child.
                    Children.Clear();
                    Children.Add(vDisplayView);
                    InvalidateLayout();
                }
            }
            catch (Exception exc)
            {
                DependencyService.Get<Core.Interfaces.Helpers.IEventLogger>()?.Error(exc, nameof(__RenderTemplate));
            }
        }

        /// <summary>
        /// Determines which option are set, grabs the associated view, and returns the view that should be displayed
        /// </summary>
        /// <returns></returns>
        private View __GetActiveTemplateView()
        {
            // attempt to get a view from the TemplateName property
            View vTemplateView;
            // The sources are tried in this order: name, then markup, then view. If a set name
            // yields nothing, the markup is tried next, and after that the supplied view.
            if (!string.IsNullOrEmpty(TemplateName))
            {
                vTemplateView = __GetTemplateViewFromStore(TemplateName);
                if (vTemplateView != null)
                    return vTemplateView;
            }

            // attempt to get a view from TemplateXaml
            if (!string.IsNullOrEmpty(TemplateXaml))
            {
                vTemplateView = __GetTemplateViewFromString(TemplateXaml);
                if (vTemplateView != null)
                    return vTemplateView;
            }

            // attempt to get the view from the TemplateView
            return TemplateView;
        }

        /// <summary>
        /// Each instance keeps its own cache, keyed by name only, because a view can have only one
        /// parent. Once a name is cached, that view is returned without consulting the store again,
        /// even after the store's templates change.
        /// </summary>
        private View __GetTemplateViewFromStore(string templateName)
        {
            // if the view is cached, use that
            if (TemplateViewCache.TryGetValue(templateName, out View vTemplateView))
                return vTemplateView;

            // get the xaml for the name provided
            string sTemplateXaml = __GetTemplateXamlFromStore(templateName);

            // the xaml store will return null until the store is built.
            // This view will be called again once the store has content
            vTemplateView = __GetTemplateViewFromString(sTemplateXaml);
            // A null result is not cached, so the next render asks the store again. This lets a
            // name resolve once the store has content.
            if (vTemplateView == null)
                return null;

            // Store the view in the cache
            TemplateViewCache.Add(templateName, vTemplateView);

            return vTemplateView;
        }

        private string __GetTemplateXamlFromStore(string templateName)
        {
            // for testing!!! (no store, no database)
            if (templateName == "use_test")
                return @"<Label Text=""use_test"" FontSize=""Medium"" VerticalOptions=""Center"" HorizontalOptions=""Center"" TextColor=""White"" />";

            // get the template
            if (m_TemplateManager.TryGetPartialTemplateXaml(templateName, out string sTemplateXaml))
                return sTemplateXaml;

            // no template found, return null
            return null;
        }

        private View __GetTemplateViewFromString(string xaml)
        {
            try
            {
                // check for valid xaml
                if (string.IsNullOrEmpty(xaml))
                    return null;

                // make sure the xaml is a correctly formed content view
                string sContentViewXaml = __FixTemplateXaml(xaml);

                // create a content view from the string
                ContentView vContent = new ContentView().LoadFromXaml(sContentViewXaml);
                return vContent;
            }
            catch
            {
                // Any load or parse failure becomes null, which callers treat as "no view from
                // this source" and move on to the next one.
                return null;
            }
        }

        /// <summary>
        /// All custom templates will need to be a valid piece for a partial xaml display for a content view.
        /// To insure that custom templates can be part of the App message it will be fixed to be valid
        /// </summary>
        /// <param name="xaml"> xaml for a custom template partial.  It can be as simple as
        ///         "<Label Text="n3t_accepted_image_1" VerticalOptions="Center" HorizontalOptions="Center" TextColor="White" />"</param>
        /// <returns> xaml with wrapper to insure the view is a valid content view.</returns>
        private string __FixTemplateXaml(string xaml)
        {
            if (string.IsNullOrEmpty(xaml))
                return xaml;
            // Markup missing its opening bracket gets one added. For example, Label Text="x" />
            // becomes <Label Text="x" />.
            if (!xaml.StartsWith("<"))
                xaml = "<" + xaml;
            // The wrapper is skipped only when the text begins with exactly this header. Markup
            // with any other declaration or root element is wrapped again.
            if (!xaml.StartsWith(__FixedXamlPrepends))
                xaml = __FixedXamlPrepends + xaml;
            if (!xaml.EndsWith(__FixedXamlAppends))
                xaml += __FixedXamlAppends;
            return xaml;
        }
        const string __FixedXamlPrepends = @"<?xml version=""1.0"" encoding=""utf-8"" ?>" +
                @"<ContentView xmlns=""http://xamarin.com/schemas/2014/forms"">" +
                @"<ContentView.Content>";
        const string __FixedXamlAppends = @"</ContentView.Content></ContentView>";
    }
}
