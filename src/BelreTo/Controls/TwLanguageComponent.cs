using System.ComponentModel;
using BelreTo.Forms.Design;
using TwLanguage;

namespace BelreTo.Controls
{
    /// <summary>
    /// Carried by a TwForm or TwBlankForm to have it translated: RegistryId names the product whose
    /// language file is used, TranslationStringsTypes the classes (Namespace.ClassName) of constant
    /// strings translated with it.
    /// </summary>
    [Designer(typeof(TwLangComponentDesigner))]
    public class TwLanguageComponent : Component
    {
        public TwLanguageComponent()
        {
            RegistryId = RegistryLanguageProductId.NotConfigured;
        }

        public RegistryLanguageProductId RegistryId { get; set; }

        public string[] TranslationStringsTypes { get; set; }
    }
}
