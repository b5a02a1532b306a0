/*
 * XAML markup extension that binds a target dependency property one-way to a localized string,
 * read through an indexer on the shared Localizer instance. ProvideValue fills a missing scope and
 * assembly from the root object of the XAML being loaded and builds a key. GetBinding and
 * ApplyBinding then replace any binding already on the target. When the target is not a
 * FrameworkElement with a dependency property, the extension returns itself instead of a value.
 */
using Ralvenor.Localization;
using System;
using System.Windows.Data;
using System.Xaml;
using System.Windows.Markup;
using System.Windows;


namespace Ralvenor.UI.Wpf;

public sealed class LocalizeExtension : MarkupExtension, ILocalizeExtension
{
    public string Key { get; set; }
    public string? Scope { get; set; }
    public string? Assembly { get; set; }

    private FrameworkElement targetElement;
    private DependencyProperty targetProperty;

    public LocalizeExtension(string key)
    {
        Key = key;
    }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        var scope = Scope;
        var rootObject = (serviceProvider.GetService(typeof(IRootObjectProvider)) as IRootObjectProvider)?.RootObject;
        var rootType = rootObject?.GetType();

        //подставляем имя вьюхи, которое должно соответствовать скоупу по умолчанию
        if (string.IsNullOrWhiteSpace(scope) && rootType != null)
        {
            scope = rootType.Name;
            // A root type named MainViewTitle gets scope MainView; Replace swaps every occurrence
            // of ViewTitle in the name, not only the suffix.
            if (scope.EndsWith("ViewTitle"))
            {
                scope = scope.Replace("ViewTitle", "View");
            }
        }
        // Если Assembly не указано, то берём имя сборки корневого объекта
        var assembly = Assembly;
        if (string.IsNullOrWhiteSpace(assembly) && rootType != null)
        {
            assembly = rootType.Assembly.GetName().Name;
        }

        var res = GetBinding(serviceProvider, new LocalizerItemKey { Assembly = assembly, Scope = scope, Key = this.Key });
        if (res != null)
            return res.ProvideValue(serviceProvider);

        // Reached when the target object is not a FrameworkElement or the property is not a
        // dependency property, so no binding was set.
        return this;
    }

    private Binding GetBinding(IServiceProvider serviceProvider, LocalizerItemKey key)
    {
        var provideValueTarget = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
        targetProperty = provideValueTarget.TargetProperty as DependencyProperty;

        targetElement = provideValueTarget.TargetObject as FrameworkElement;

        if (targetElement != null && targetProperty != null)
        {
            return ApplyBinding(targetElement, targetProperty, key);
        }
        else
        {
            return null;
        }
    }

    private Binding ApplyBinding(DependencyObject target, DependencyProperty property, LocalizerItemKey key)
    {
        BindingOperations.ClearBinding(target, property);
        // The binding path is an indexer whose argument is key.ToString(), so the value comes from
        // the Localizer's indexer and is refreshed when that indexer raises a change.
        Binding binding = new Binding($"[{key.ToString()}]")
        {
            Mode = BindingMode.OneWay,
            Source = Localizer.Instance,
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
        };

        BindingOperations.SetBinding(target, property, binding);
        return binding;
    }
}
