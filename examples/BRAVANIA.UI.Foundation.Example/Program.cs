// Prints localized texts: the first argument names the language, each further one is a key.
using BRAVANIA.UI.Foundation.Localization;

if (args.Length == 0 || !Enum.GetNames<Language>().Contains(args[0]))
{
    Console.Error.WriteLine($"usage: BRAVANIA.UI.Foundation.Example <{string.Join('|', Enum.GetNames<Language>())}> [Category.Key ...]");
    return 2;
}

var localization = new LocalizationService();
Loc.Current = localization;
localization.LoadLanguageFiles();
localization.SetLanguage(Enum.Parse<Language>(args[0]));

foreach (var key in args.Skip(1))
{
    Console.WriteLine($"{key} = {Loc.T(key, key)}");
}

return 0;
