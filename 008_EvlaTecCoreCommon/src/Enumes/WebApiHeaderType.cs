/*
 * Web API header kinds; Token, with value 0, is the only member.
 */
namespace EvlaTec.Core.Common.Enumes
{
    public enum WebApiHeaderType
    {
        Token
    }
}
