using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using ElriLia.ViewModel.ImageBased;
using MileRex.ViewModels;
using Ralvenor.UI.Common.ViewModels;
using Xunit;

namespace Tests.Windows;

/// <summary>
/// A1-A16, C3, D1: the screens of 001, 002 and 007 bind only what their view models hold.
/// </summary>
public class XamlBindingTests
{
    /// <summary>
    /// The view models the code shows each window with (Starter, UserQuestionsHandlerWpf, WpfViewManager).
    /// </summary>
    static readonly Dictionary<string, string> WindowViewModels = new()
    {
        ["MainWindow"] = "MainViewModel", ["MessageBoxWindow"] = "MessageBoxViewModel", ["MessageBoxV2Window"] = "MessageBoxViewModel",
        ["ResultWithConfirmWindow"] = "ResultWithConfirmViewModel", ["SplashWindow"] = "SplashViewModel", ["InstallProgressWindow"] = "InstallProgressViewModel",
    };

    static readonly Type[] ViewModelTypes = new[] { typeof(MainViewModel), typeof(SplashViewModel), typeof(ViewModelExt) }
        .SelectMany(t => t.Assembly.GetTypes()).ToArray();

    /// <summary>
    /// The source tree: the folder above the test assembly that holds Setup.slnx.
    /// </summary>
    static readonly string Root = Enumerable.Range(0, 10).Aggregate(AppContext.BaseDirectory,
        (dir, _) => File.Exists(Path.Combine(dir, "Setup.slnx")) ? dir : Path.GetDirectoryName(dir));

    static readonly string[] WpfSources = Directory.GetFiles(Path.Combine(Root, "001_RalvenorUIWpf", "src"), "*.cs", SearchOption.AllDirectories)
        .Select(File.ReadAllText).ToArray();

    [Fact]
    public void EveryBindingPathStartsWithAPublicMemberOfItsViewModel()
    {
        var files = new[] { "001_RalvenorUIWpf", "002_MileRexUI", "007_ElriLiaUIWpf" }
            .SelectMany(p => Directory.GetFiles(Path.Combine(Root, p, "src"), "*.xaml", SearchOption.AllDirectories))
            .ToDictionary(f => f, f => XDocument.Load(f).Root);

        // A view shown through a DataTemplate (MainWindow's) binds to the template's DataType.
        var viewModels = new Dictionary<string, string>(WindowViewModels);
        foreach (var template in files.Values.SelectMany(r => r.DescendantsAndSelf()).Where(e => e.Name.LocalName == "DataTemplate" && e.Attribute("DataType") != null))
            foreach (var view in template.Elements())
                viewModels[view.Name.LocalName] = TypeName(template.Attribute("DataType").Value);

        var faults = new List<string>();
        foreach (var (file, root) in files)
        {
            var cls = root.Attribute(XName.Get("Class", "http://schemas.microsoft.com/winfx/2006/xaml"))?.Value.Split('.').Last();
            var vm = cls != null && viewModels.TryGetValue(cls, out var v) ? v : null;
            Check(root, vm, vm, Path.GetFileName(file), faults);
        }

        Assert.Empty(faults);
    }

    static void Check(XElement element, string scope, string rootScope, string file, List<string> faults)
    {
        if (element.Name.LocalName == "DataTemplate" && element.Attribute("DataType") is { } dataType)
            scope = TypeName(dataType.Value);
        // The DataContext is bound in the outer scope; the element's other bindings and its children in the one it gives.
        foreach (var attribute in element.Attributes().OrderBy(a => a.Name.LocalName != "DataContext"))
        {
            var binding = Regex.Match(attribute.Value, @"^\{Binding\s+(?:Path=)?(\w+)\.?(\w*)[\w.]*\s*(?:,(.*))?\}$");
            if (!binding.Success || Regex.IsMatch(binding.Groups[3].Value, @"\b(ElementName|Source)="))
                continue;
            var (bindingScope, name) = (scope, binding.Groups[1].Value);
            if (binding.Groups[3].Value.Contains("RelativeSource"))
            {
                // {Binding DataContext.X, RelativeSource=...}: the window's own view model.
                if (name != "DataContext")
                    continue;
                (bindingScope, name) = (rootScope, binding.Groups[2].Value);
            }
            var memberType = bindingScope == null ? null : MemberType(bindingScope, name);
            if (memberType == null)
                faults.Add($"{file}: {attribute.Value} is no public member of {bindingScope ?? "a view model"}");
            else if (attribute.Name.LocalName == "DataContext")
                scope = memberType;
        }
        foreach (var child in element.Elements())
            Check(child, scope, rootScope, file, faults);
    }

    static string TypeName(string typeExtension) => Regex.Match(typeExtension, @"(\w+)\}$").Groups[1].Value;

    /// <summary>
    /// The type name of the view model's public member, or null. 001's view models, which the tests cannot load with
    /// WPF, are read from their source.
    /// </summary>
    static string MemberType(string typeName, string member)
    {
        var type = ViewModelTypes.FirstOrDefault(t => t.Name == typeName);
        if (type != null)
            return type.GetMember(member, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy)
                .FirstOrDefault() is { } m ? (m as PropertyInfo)?.PropertyType.Name ?? m.Name : null;
        var source = WpfSources.FirstOrDefault(s => Regex.IsMatch(s, $@"class {typeName}\b"));
        if (source == null)
            return null;
        var found = Regex.Match(source, $@"public\s+(?:\w+\s+)*?([\w<>,.?]+)\s+{member}\s*[{{;=(]");
        var baseType = Regex.Match(source, $@"class {typeName}\b[^{{:]*:\s*(\w+)");
        return found.Success ? found.Groups[1].Value : baseType.Success ? MemberType(baseType.Groups[1].Value, member) : null;
    }
}
