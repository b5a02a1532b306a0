using System.Reflection;
using Ralvenor.Localization;
using Xunit;

namespace Tests.Localization;

[Collection("Localizer")]
public class LocalizerTests
{
    private static readonly Localizer L = Localizer.Instance;

    public LocalizerTests()
    {
        L.AddAssemblies(Assembly.Load("MileRex.ViewModels"));
        L.SetDefaultAssembly("MileRex.ViewModels");
    }

    [Fact]
    public void ScopedKeyIsFoundInEachLanguage()
    {
        L.SelectLang(LocalizationLanguage.English);
        Assert.Equal("Welcome to the setup of {0}", L.GetValue("MileRex.ViewModels", "Global", "WelcomeSetupText"));
        L.SelectLang(LocalizationLanguage.Russian);
        Assert.StartsWith("Вас приветствует", L.GetValue("MileRex.ViewModels", "Global", "WelcomeSetupText"));
        L.SelectLang(LocalizationLanguage.English);
    }

    [Fact]
    public void MissingKeyAndUnknownAssemblyGiveTheFallback()
    {
        Assert.Equal("StartViewModel.NoSuchKey{?}", L.GetValue("MileRex.ViewModels", "StartViewModel", "NoSuchKey"));
        Assert.Equal("Nope:Main.Save", L.GetValue("Nope", "Main", "Save"));
    }
}
