/*
 * Lists the server endpoints that INetworkService.Get calls pick by value; member order fixes each
 * value.
 */
namespace ZalteDor.Helpers.Enums;

public enum Endpoints
{
    login,
    inputs,
    days,
    counters,
    mark,
    values,
    requests,
    chpwd,
    gmt,
    calendar,
    requestDoc,
    requestChange,
    attach,
    signDoc,
    dashboard,
    employees
}
