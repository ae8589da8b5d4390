// Stand-in for the ABP framework (Volo.Abp.Localization): a localizer over the JSON texts embedded
// beside a resource type. Own code written from this project's callers; not ABP's implementation.
using System.Collections.Concurrent;
using System.Text.Json;
using Microsoft.Extensions.Localization;

namespace Volo.Abp.Localization
{
    /// <summary>Reads the texts of <c>{"culture": ..., "texts": {key: text}}</c> files embedded in the
    /// resource type's assembly under Localization/{resource name less "Resource"}/.</summary>
    public class JsonStringLocalizer : IStringLocalizer
    {
        private static readonly ConcurrentDictionary<Type, Dictionary<string, string>> TextsByResource = new();
        private readonly Dictionary<string, string> _texts;

        public JsonStringLocalizer(Type resourceType)
        {
            _texts = TextsByResource.GetOrAdd(resourceType, Load);
        }

        private static Dictionary<string, string> Load(Type resourceType)
        {
            var folder = ".Localization." + resourceType.Name.RemovePostFix("Resource") + ".";
            var texts = new Dictionary<string, string>();
            foreach (var name in resourceType.Assembly.GetManifestResourceNames().Where(x => x.Contains(folder) && x.EndsWith(".json")))
            {
                using var stream = resourceType.Assembly.GetManifestResourceStream(name)!;
                using var document = JsonDocument.Parse(stream);
                foreach (var text in document.RootElement.GetProperty("texts").EnumerateObject())
                {
                    texts[text.Name] = text.Value.GetString()!;
                }
            }
            return texts;
        }

        public LocalizedString this[string name] =>
            _texts.TryGetValue(name, out var text) ? new LocalizedString(name, text) : new LocalizedString(name, name, resourceNotFound: true);

        public LocalizedString this[string name, params object[] arguments] =>
            new(name, string.Format(this[name].Value, arguments), this[name].ResourceNotFound);

        public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures) =>
            _texts.Select(x => new LocalizedString(x.Key, x.Value));
    }
}
