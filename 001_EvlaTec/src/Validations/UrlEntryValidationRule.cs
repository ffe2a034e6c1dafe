/*
 * Treats entry text as valid only when it parses as an absolute URI.
 */
using System;

namespace EvlaTec.Validations
{
    public class UrlEntryValidationRule : EntryValidationRuleBase
    {
        public override bool Validate(string text)
        {
            return Uri.TryCreate(text, UriKind.Absolute, out var _);
        }
    }
}
