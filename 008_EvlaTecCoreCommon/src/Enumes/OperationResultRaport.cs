/*
 * Outcomes an operation can report, numbered 0 to 11 in declaration order, from Normal through web
 * API token failures; no two members share a value.
 */
namespace EvlaTec.Core.Common.Enumes
{
    public enum OperationResultRaport
    {
        Normal,
        Succeed,
        UnspecificError,
        Unknown,
        Unauthorized,
        BadRequest,
        InternalServerError,
        RequestTimeout,
        WebApiResponseOK,
        WebApiResponseWrongUserLogin,
        TokenIsStillValid,
        WebApiTokenCannotBeGenerated
    }
}
