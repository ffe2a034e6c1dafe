/*
 * Trigger types for external table templates; EXTERNAL, with value 0, is the only member.
 */
namespace EvlaTec.Core.Common.Enumes
{
    public enum ExternalTablesTemplateTriggerType
    {
        EXTERNAL = 0
    }
}
