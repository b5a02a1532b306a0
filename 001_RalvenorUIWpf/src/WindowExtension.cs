using System;
using System.Linq;
using System.Windows;
using MileRex.Model.Shared;

namespace Ralvenor.UI.Wpf;

public static class WindowExtension
{
    public static readonly Uri CompanyResourcesUri = new Uri($"pack://application:,,,/{CommonInfo.VendorAssemblyNames.Ralvenor_UI_Wpf};component/src/Themes/CompanyResources.xaml");

    /// <summary>
    /// Merges the company's resource dictionary (styles and images) into the window's resources,
    /// once per window.
    /// </summary>
    public static void LoadCompanyResources(this Window window)
    {
        if (window.Resources.MergedDictionaries.Any(d => d.Source == CompanyResourcesUri))
            return;

        window.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = CompanyResourcesUri });
    }
}
