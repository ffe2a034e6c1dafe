/*
 * A validation rule whose Validate returns true for any text, so the entry keeps its original
 * color; its constructor resolves an ICultureInfoManager through DependencyService.
 */
using EvlaTec.Core.Interfaces.Helpers;
using Xamarin.Forms;

namespace EvlaTec.Validations
{
    public class PhoneNumberEntryValidationRule : EntryValidationRuleBase
    {
        private readonly ICultureInfoManager m_Localize;

        public PhoneNumberEntryValidationRule()
        {
            m_Localize = DependencyService.Get<ICultureInfoManager>();
        }

        public override bool Validate(string text)
        {
            return true;
        }
    }
}
