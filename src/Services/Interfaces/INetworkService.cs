/*
 * Sends a request to a named Endpoints value and returns a result typed as ResultType. One
 * overload sends a RequestType body, and showError defaults to false.
 */
using ZalteDor.Helpers.Enums;

namespace ZalteDor.Services.Interfaces;

public interface INetworkService
{
    Task TryLogin();

    Task<ResultType> Get<ResultType>(Endpoints endpoints, bool showError = false);

    Task<ResultType> Get<ResultType, RequestType>(RequestType request, Endpoints endpoints, bool showError = false);
}
